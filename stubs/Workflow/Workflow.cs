// Substituto do runtime do Windows Workflow Foundation 3 (System.Workflow.ComponentModel),
// que nenhum registro de pacotes oferece: só os membros que a SQLActivity usa, e o
// ActivityExecutionContext.ExecuteActivity, que faz a parte do runtime e executa a atividade.
using System;
using System.Collections.Generic;

namespace System.Workflow.ComponentModel
{
    public enum ActivityExecutionStatus
    {
        Closed
    }

    /// <summary>
    /// Propriedade registrada de uma atividade
    /// </summary>
    public sealed class DependencyProperty
    {
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return new DependencyProperty();
        }
    }

    /// <summary>
    /// Atividade de workflow: guarda um valor por DependencyProperty
    /// </summary>
    public class Activity
    {
        private readonly Dictionary<DependencyProperty, object> valores = new Dictionary<DependencyProperty, object>();

        public string Name { get; set; }

        public string Description { get; set; }

        public object GetValue(DependencyProperty dependencyProperty)
        {
            object valor;
            return valores.TryGetValue(dependencyProperty, out valor) ? valor : null;
        }

        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            valores[dependencyProperty] = value;
        }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }
    }

    /// <summary>
    /// Contexto de execução: executa a atividade na hora, como faria o runtime
    /// </summary>
    public sealed class ActivityExecutionContext
    {
        public ActivityExecutionStatus ExecuteActivity(Activity activity)
        {
            return activity.Execute(this);
        }
    }
}
