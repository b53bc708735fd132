/*
 * Checks the SqlCommand helpers with no connection: AdicionaParametro fills name, DbType and value
 * and adds the parameter, while CriaParametro returns one filled the same way without adding it.
 */
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace ALMETRO.Testes
{
    public class FuncoesTeste
    {
        [Fact]
        public void AdicionaParametroAdicionaECriaParametroNao()
        {
            SqlCommand comando = new SqlCommand();

            comando.AdicionaParametro("@cidade", DbType.String, "Recife");
            Assert.Equal(1, comando.Parameters.Count);
            Assert.Equal("@cidade", comando.Parameters[0].ParameterName);
            Assert.Equal(DbType.String, comando.Parameters[0].DbType);
            Assert.Equal("Recife", comando.Parameters[0].Value);

            var criado = comando.CriaParametro("@idade", DbType.Int32, 5);
            // Count stays 1, so CriaParametro left the collection alone.
            Assert.Equal(1, comando.Parameters.Count);
            Assert.Equal(DbType.Int32, criado.DbType);
            Assert.Equal(5, criado.Value);
        }
    }
}
