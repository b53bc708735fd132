/*
 * Runs SQLActivity end to end against the SQL Server substitute. One shared BancoFixture starts
 * the server on a free port and seeds a clientes table. Each test builds an activity, runs it
 * through ActivityExecutionContext, and checks RegistrosRetornados, ValorRetornado or the
 * exception. All tests read the same four rows, and a procedure created by one test stays stored.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Workflow.ComponentModel;
using ALMETRO.Substitutos;
using Xunit;

namespace ALMETRO.Testes
{
    /// <summary>
    /// Substituto do SQL Server numa porta livre, com a tabela clientes criada pela própria atividade
    /// </summary>
    public class BancoFixture
    {
        public readonly string Caminho;

        public BancoFixture()
        {
            // Port 0 lets the listener choose a free port, and the host,port form goes into
            // CaminhoBanco; the random temp folder keeps each run's database files apart.
            Caminho = "127.0.0.1," + new ServidorSql(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).Inicia(0);
            // The seed batch has no CREATE PROCEDURE, so the server passes it whole to SQLite;
            // ages 41, 35, 50 and 20 feed the filters below.
            Executa(Atividade("CREATE TABLE clientes (nome TEXT, cidade TEXT, idade INTEGER);"
                + "INSERT INTO clientes VALUES ('Carla', 'Recife', 41), ('Ana', 'Recife', 35), ('Beto', 'Natal', 50), ('Davi', 'Recife', 20)"));
        }

        public SQLActivity Atividade(string sql)
        {
            return new SQLActivity { CaminhoBanco = Caminho, NomeBanco = "Teste", Usuario = "sa", Senha = "qualquer", SQL = sql };
        }

        public static SQLActivity Executa(SQLActivity atividade)
        {
            new ActivityExecutionContext().ExecuteActivity(atividade);
            return atividade;
        }
    }

    public class AtividadeTeste : IClassFixture<BancoFixture>
    {
        private readonly BancoFixture banco;

        public AtividadeTeste(BancoFixture banco)
        {
            this.banco = banco;
        }

        [Fact]
        public void ConsultaComParametrosDevolvePrimeiraColunaDeCadaRegistro()
        {
            // Recife with idade over 30 keeps Carla (41) and Ana (35) and drops Davi (20); ORDER
            // BY nome puts Ana first.
            SQLActivity atividade = banco.Atividade("SELECT nome, idade FROM clientes WHERE cidade = @cidade AND idade > @idade ORDER BY nome");
            atividade.NomeP01 = "@cidade";
            atividade.TipoP01 = DbType.String;
            atividade.ValorP01 = "Recife";
            atividade.NomeP02 = "@idade";
            atividade.TipoP02 = DbType.Int32;
            atividade.ValorP02 = "30";

            BancoFixture.Executa(atividade);

            // Only the first column, nome, is kept, one per line; a plain query yields no return
            // status, so ValorRetornado is empty.
            Assert.Equal("Ana" + Environment.NewLine + "Carla" + Environment.NewLine, atividade.RegistrosRetornados);
            Assert.Equal("", atividade.ValorRetornado);
        }

        [Fact]
        public void ParametrosDeCadaTipoChegamAoBanco()
        {
            // Joining every parameter into one text column shows how each DbType arrived: the
            // accents in Ação, the Boolean as 1, the Date with midnight added.
            SQLActivity atividade = banco.Atividade("SELECT @s || '|' || @a || '|' || @i16 || '|' || @i64 || '|' || @b || '|' || @d || '|' || @m || '|' || @dt || '|' || @dia || '|' || coalesce(@nulo, 'NULL')");
            atividade.NomeP01 = "@s";
            atividade.TipoP01 = DbType.String;
            atividade.ValorP01 = "Ação";
            atividade.NomeP02 = "@a";
            atividade.TipoP02 = DbType.AnsiString;
            atividade.ValorP02 = "texto";
            atividade.NomeP03 = "@i16";
            atividade.TipoP03 = DbType.Int16;
            atividade.ValorP03 = "-7";
            atividade.NomeP04 = "@i64";
            atividade.TipoP04 = DbType.Int64;
            atividade.ValorP04 = "9000000000";
            atividade.NomeP05 = "@b";
            atividade.TipoP05 = DbType.Boolean;
            atividade.ValorP05 = "True";
            atividade.NomeP06 = "@d";
            atividade.TipoP06 = DbType.Double;
            atividade.ValorP06 = "2.5";
            atividade.NomeP07 = "@m";
            atividade.TipoP07 = DbType.Decimal;
            atividade.ValorP07 = "-12.34";
            atividade.NomeP08 = "@dt";
            atividade.TipoP08 = DbType.DateTime;
            atividade.ValorP08 = "2024-03-05 10:20:30";
            atividade.NomeP09 = "@dia";
            atividade.TipoP09 = DbType.Date;
            atividade.ValorP09 = "2024-03-05";
            // NomeP20 without a value goes as null, which coalesce turns into NULL, even though
            // slots 10 to 19 stay empty.
            atividade.NomeP20 = "@nulo";
            atividade.TipoP20 = DbType.Int32;

            BancoFixture.Executa(atividade);

            Assert.Equal("Ação|texto|-7|9000000000|1|2.5|-12.34|2024-03-05 10:20:30|2024-03-05 00:00:00|NULL" + Environment.NewLine, atividade.RegistrosRetornados);
        }

        [Fact]
        public void ProcedimentoDevolveRegistrosEValorRetornado()
        {
            // The server matches this batch as CREATE PROCEDURE and stores the body by name;
            // INSERT OR REPLACE lets a rerun overwrite it.
            BancoFixture.Executa(banco.Atividade("CREATE PROCEDURE ClientesDaCidade @cidade nvarchar(50) AS "
                + "SELECT nome FROM clientes WHERE cidade = @cidade ORDER BY idade; RETURN (SELECT count(*) FROM clientes WHERE cidade = @cidade)"));
            SQLActivity atividade = banco.Atividade("ClientesDaCidade");
            atividade.Tipo = CommandType.StoredProcedure;
            atividade.NomeP01 = "@cidade";
            atividade.TipoP01 = DbType.String;
            atividade.ValorP01 = "Recife";

            // The body is split at RETURN: the SELECT yields Davi, Ana and Carla by age, and
            // SELECT (count...) gives the status 3.
            BancoFixture.Executa(atividade);

            Assert.Equal("Davi" + Environment.NewLine + "Ana" + Environment.NewLine + "Carla" + Environment.NewLine, atividade.RegistrosRetornados);
            Assert.Equal("3", atividade.ValorRetornado);
        }

        [Fact]
        public void ParametroComNomeOuTipoSemOOutroLancaExcecao()
        {
            SQLActivity semTipo = banco.Atividade("SELECT 1");
            semTipo.NomeP02 = "@a";
            // The exception names the missing half of each pair: TipoP02 for the first activity,
            // NomeP05 for the second.
            Assert.Equal("TipoP02", Assert.Throws<ArgumentNullException>(() => BancoFixture.Executa(semTipo)).ParamName);

            SQLActivity semNome = banco.Atividade("SELECT 1");
            semNome.TipoP05 = DbType.Int32;
            Assert.Equal("NomeP05", Assert.Throws<ArgumentNullException>(() => BancoFixture.Executa(semNome)).ParamName);
        }

        [Fact]
        public void SenhaComPontoEVirgulaNaoMudaAConexao()
        {
            SQLActivity atividade = banco.Atividade("SELECT nome FROM clientes WHERE idade = 50");
            // The server ignores passwords, so the semicolon could only switch to a database
            // Outro, a new empty file without clientes; getting Beto shows Teste was opened.
            atividade.Senha = "x;Database=Outro";

            Assert.Equal("Beto" + Environment.NewLine, BancoFixture.Executa(atividade).RegistrosRetornados);
        }

        [Fact]
        public void ErroDoBancoChegaComoSqlException()
        {
            // The SQLite error comes back as a TDS ERROR token, so SqlException carries text
            // naming the table.
            SqlException erro = Assert.Throws<SqlException>(() => BancoFixture.Executa(banco.Atividade("SELECT nome FROM inexistente")));
            Assert.Contains("inexistente", erro.Message);
        }

        [Fact]
        public void ExemploConverteEAtribuiAsPropriedadesEExecuta()
        {
            StringWriter saida = new StringWriter();
            Console.SetOut(saida);
            // Each value is a string run through its property's converter, so Tipo=Text and
            // TipoP01=Int32 become enum values.
            Exemplo.Programa.Main(new[] { "CaminhoBanco=" + banco.Caminho, "NomeBanco=Teste", "Usuario=sa", "Senha=x", "Tipo=Text", "Timeout=5",
                "SQL=SELECT nome FROM clientes WHERE idade = @idade", "NomeP01=@idade", "TipoP01=Int32", "ValorP01=50" });

            // Write prints Beto with its newline, and WriteLine adds another after the empty
            // ValorRetornado.
            Assert.Equal("Beto" + Environment.NewLine + Environment.NewLine, saida.ToString());
        }

        [Fact]
        public void TimeoutInterrompeConsultaLentaEOServidorContinua()
        {
            // Counting to fifty million outlasts the one-second Timeout; SELECT 1 then still works
            // because the server drops only the aborted connection.
            SQLActivity lenta = banco.Atividade("WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < 50000000) SELECT count(*) FROM c");
            lenta.Timeout = 1;
            Assert.Throws<SqlException>(() => BancoFixture.Executa(lenta));

            Assert.Equal("1" + Environment.NewLine, BancoFixture.Executa(banco.Atividade("SELECT 1")).RegistrosRetornados);
        }
    }
}
