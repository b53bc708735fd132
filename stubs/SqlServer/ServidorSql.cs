// Substituto do SQL Server: ouve em 127.0.0.1, fala a parte do protocolo TDS que o SqlClient
// usa para as consultas da SQLActivity e entrega o SQL ao SQLite (Mono.Data.Sqlite).
// Cada banco é um arquivo SQLite com o nome do banco na pasta dada. Não é um serviço de login:
// aceita qualquer usuário e senha.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace ALMETRO.Substitutos
{
    public class ServidorSql
    {
        #region consts
        private static readonly Regex CRIA_PROCEDIMENTO = new Regex(@"^\s*CREATE\s+PROC(?:EDURE)?\s+([\w.\[\]]+).*?\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex RETORNO = new Regex(@"^(.*)\bRETURN\b(.+?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        #endregion consts

        private readonly string pasta;
        private TcpListener ouvinte;

        /// <summary>
        /// Servidor cujos bancos ficam na pasta informada (criada se não existir)
        /// </summary>
        public ServidorSql(string pasta)
        {
            this.pasta = pasta;
            Directory.CreateDirectory(pasta);
        }

        /// <summary>
        /// Uso: mono SqlServer.exe porta pasta
        /// </summary>
        public static void Main(string[] args)
        {
            int porta = new ServidorSql(args[1]).Inicia(int.Parse(args[0]));
            Console.WriteLine("Substituto do SQL Server em 127.0.0.1," + porta);
            Thread.Sleep(Timeout.Infinite);
        }

        #region metodos
        /// <summary>
        /// Começa a ouvir em 127.0.0.1 na porta informada (0: uma porta livre) e devolve a porta
        /// </summary>
        public int Inicia(int porta)
        {
            ouvinte = new TcpListener(IPAddress.Loopback, porta);
            ouvinte.Start();
            new Thread(Aceita) { IsBackground = true }.Start();
            return ((IPEndPoint)ouvinte.LocalEndpoint).Port;
        }

        private void Aceita()
        {
            while (true)
            {
                TcpClient cliente = ouvinte.AcceptTcpClient();
                new Thread(() => Atende(cliente)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Atende uma conexão, uma mensagem por vez, até o cliente fechá-la
        /// </summary>
        private void Atende(TcpClient cliente)
        {
            SqliteConnection banco = null;
            try
            {
                Stream rede = cliente.GetStream();
                while (true)
                {
                    byte tipo;
                    byte[] mensagem = Tds.LeMensagem(rede, out tipo);
                    RespostaTds resposta = new RespostaTds();
                    if (tipo == Tds.PRELOGIN)
                        resposta.PreLogin();
                    else if (tipo == Tds.LOGIN7)
                    {
                        banco = AbreBanco(mensagem);
                        resposta.Login();
                    }
                    else
                        Executa(banco, tipo == Tds.RPC, mensagem, resposta);
                    resposta.Envia(rede);
                }
            }
            catch (Exception)
            { //O cliente fechou ou derrubou a conexão (por exemplo, no timeout do comando)
            }
            finally
            {
                cliente.Close();
                if (banco != null)
                    banco.Dispose();
            }
        }

        /// <summary>
        /// Abre o arquivo SQLite do banco nomeado no LOGIN7 (par deslocamento/tamanho em 68)
        /// </summary>
        private SqliteConnection AbreBanco(byte[] login)
        {
            string nome = System.Text.Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            SqliteConnection banco = new SqliteConnection("Data Source=" + Path.Combine(pasta, nome == "" ? "master" : nome));
            banco.Open();
            Comando(banco, "CREATE TABLE IF NOT EXISTS __procedimentos (nome TEXT PRIMARY KEY COLLATE NOCASE, corpo TEXT)").ExecuteNonQuery();
            return banco;
        }

        /// <summary>
        /// Executa um lote SQL ou uma RPC; um erro volta ao cliente como token ERROR
        /// </summary>
        private void Executa(SqliteConnection banco, bool rpc, byte[] mensagem, RespostaTds resposta)
        {
            byte fim = rpc ? RespostaTds.DONEPROC : RespostaTds.DONE;
            try
            {
                if (rpc)
                    ExecutaRpc(banco, mensagem, resposta);
                else
                {
                    string sql = Tds.LeLote(mensagem);
                    Match criacao = CRIA_PROCEDIMENTO.Match(sql);
                    if (criacao.Success)
                        Comando(banco, "INSERT OR REPLACE INTO __procedimentos VALUES (@nome, @corpo)",
                            new Dictionary<string, object> { { "@nome", criacao.Groups[1].Value }, { "@corpo", criacao.Groups[2].Value } }).ExecuteNonQuery();
                    else
                        EnviaRegistros(Comando(banco, sql), resposta);
                }
                resposta.Fim(fim, 0, 0);
            }
            catch (Exception erro)
            {
                resposta.Erro(erro.Message);
                resposta.Fim(fim, 0x02, 0);
            }
        }

        /// <summary>
        /// sp_executesql (consulta e parâmetros) ou um procedimento criado com CREATE PROCEDURE
        /// </summary>
        private void ExecutaRpc(SqliteConnection banco, byte[] mensagem, RespostaTds resposta)
        {
            List<KeyValuePair<string, object>> parametros = new List<KeyValuePair<string, object>>();
            string nome = Tds.LeRpc(mensagem, parametros);
            if (nome == "sp_executesql")
            { //Consulta, declaração dos parâmetros e os parâmetros
                string sql = (string)parametros[0].Value;
                parametros.RemoveRange(0, 2);
                EnviaRegistros(Comando(banco, sql, parametros), resposta);
                return;
            }

            string corpo = Comando(banco, "SELECT corpo FROM __procedimentos WHERE nome = @nome", new Dictionary<string, object> { { "@nome", nome } }).ExecuteScalar() as string;
            if (corpo == null)
                throw new InvalidOperationException("Procedimento desconhecido: " + nome);

            Match retorno = RETORNO.Match(corpo);
            string consulta = retorno.Success ? retorno.Groups[1].Value : corpo;
            if (consulta.Trim() != "")
                EnviaRegistros(Comando(banco, consulta, parametros), resposta);
            resposta.Retorno(retorno.Success ? Convert.ToInt32(Comando(banco, "SELECT " + retorno.Groups[2].Value, parametros).ExecuteScalar()) : 0);
        }

        /// <summary>
        /// Comando SQLite com os parâmetros nomeados
        /// </summary>
        private static SqliteCommand Comando(SqliteConnection banco, string sql, IEnumerable<KeyValuePair<string, object>> parametros = null)
        {
            SqliteCommand comando = new SqliteCommand(sql, banco);
            if (parametros != null)
                foreach (KeyValuePair<string, object> parametro in parametros)
                    comando.Parameters.AddWithValue(parametro.Key, parametro.Value);
            return comando;
        }

        /// <summary>
        /// Envia cada conjunto de registros que o SQLite devolve (COLMETADATA, ROWs e DONEINPROC)
        /// </summary>
        private static void EnviaRegistros(SqliteCommand comando, RespostaTds resposta)
        {
            using (comando)
            using (SqliteDataReader registros = comando.ExecuteReader())
                do
                {
                    if (registros.FieldCount == 0)
                        continue;
                    resposta.Colunas(registros);
                    long linhas = 0;
                    for (; registros.Read(); linhas++)
                        resposta.Linha(registros);
                    resposta.Fim(RespostaTds.DONEINPROC, 0x11, linhas);
                } while (registros.NextResult());
        }
        #endregion metodos
    }
}
