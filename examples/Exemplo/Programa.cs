// Exemplo: faz a parte do host do workflow (designer e runtime) para a SQLActivity
using System;
using System.ComponentModel;
using System.Workflow.ComponentModel;

namespace ALMETRO.Exemplo
{
    public static class Programa
    {
        /// <summary>
        /// Uso: mono Exemplo.exe Propriedade=valor ... (CaminhoBanco, NomeBanco, Usuario, Senha, SQL, Tipo, Timeout, NomeP01, TipoP01, ValorP01, ...)
        /// Imprime os registros retornados e, numa linha própria, o valor retornado
        /// </summary>
        public static void Main(string[] args)
        {
            SQLActivity atividade = new SQLActivity();
            PropertyDescriptorCollection propriedades = TypeDescriptor.GetProperties(atividade);
            foreach (string argumento in args)
            { //Converte o valor com o conversor da própria propriedade, como o designer
                int igual = argumento.IndexOf('=');
                PropertyDescriptor propriedade = propriedades[argumento.Substring(0, igual)];
                propriedade.SetValue(atividade, propriedade.Converter.ConvertFromInvariantString(argumento.Substring(igual + 1)));
            }

            new ActivityExecutionContext().ExecuteActivity(atividade);
            Console.Write(atividade.RegistrosRetornados);
            Console.WriteLine(atividade.ValorRetornado);
        }
    }
}
