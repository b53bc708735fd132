/*
 * Extension methods on DbCommand: CriaParametro builds a provider-specific parameter from a name,
 * type and value, and AdicionaParametro calls it and appends the result to the command.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Workflow.ComponentModel;

namespace ALMETRO {
    public static class Funcoes {
        
        public static DbParameter CriaParametro(this DbCommand com, string ParameterName, DbType Tipo, Object Valor) {
            // The parameter is only created here, not added to the command.
            DbParameter p = com.CreateParameter();
            p.ParameterName = ParameterName;
            p.DbType = Tipo;
            p.Value = Valor;
            return p;
        }

        public static void AdicionaParametro(this DbCommand com, string ParameterName, DbType Tipo, Object Valor) {
            DbParameter p = com.CriaParametro(ParameterName, Tipo, Valor);
            com.Parameters.Add(p);
        }
    }
}
