// Parte do substituto do SQL Server: leitura e escrita das mensagens do protocolo TDS (MS-TDS).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace ALMETRO.Substitutos
{
    /// <summary>
    /// Leitura das mensagens que o cliente envia
    /// </summary>
    public static class Tds
    {
        #region consts
        public const byte LOTE_SQL = 0x01, RPC = 0x03, LOGIN7 = 0x10, PRELOGIN = 0x12;
        #endregion consts

        #region metodos
        /// <summary>
        /// Lê uma mensagem inteira (os pacotes até o de status 0x01, fim da mensagem)
        /// </summary>
        public static byte[] LeMensagem(Stream rede, out byte tipo)
        {
            MemoryStream mensagem = new MemoryStream();
            byte[] cabecalho = new byte[8];
            do
            {
                LeExato(rede, cabecalho);
                byte[] dados = new byte[(cabecalho[2] << 8 | cabecalho[3]) - 8];
                LeExato(rede, dados);
                mensagem.Write(dados, 0, dados.Length);
            } while ((cabecalho[1] & 0x01) == 0);
            tipo = cabecalho[0];
            return mensagem.ToArray();
        }

        private static void LeExato(Stream rede, byte[] dados)
        {
            for (int lidos = 0, n; lidos < dados.Length; lidos += n)
                if ((n = rede.Read(dados, lidos, dados.Length - lidos)) == 0)
                    throw new EndOfStreamException();
        }

        /// <summary>
        /// Texto de um lote SQL, após o ALL_HEADERS
        /// </summary>
        public static string LeLote(byte[] mensagem)
        {
            int inicio = BitConverter.ToInt32(mensagem, 0);
            return Encoding.Unicode.GetString(mensagem, inicio, mensagem.Length - inicio);
        }

        /// <summary>
        /// Lê uma chamada RPC: devolve o nome do procedimento (sp_executesql para o ProcID 10) e preenche os parâmetros
        /// </summary>
        public static string LeRpc(byte[] mensagem, List<KeyValuePair<string, object>> parametros)
        {
            BinaryReader leitor = new BinaryReader(new MemoryStream(mensagem));
            leitor.BaseStream.Position = leitor.ReadInt32();
            int tamanhoNome = leitor.ReadUInt16();
            string nome = tamanhoNome != 0xFFFF ? Texto(leitor, tamanhoNome) : leitor.ReadUInt16() == 10 ? "sp_executesql" : "#ProcID";
            leitor.ReadUInt16(); // opções
            while (leitor.BaseStream.Position < mensagem.Length)
            {
                string parametro = Texto(leitor, leitor.ReadByte());
                leitor.ReadByte(); // status
                parametros.Add(new KeyValuePair<string, object>(parametro, LeValor(leitor)));
            }
            return nome;
        }

        private static string Texto(BinaryReader leitor, int caracteres)
        {
            return Encoding.Unicode.GetString(leitor.ReadBytes(caracteres * 2));
        }

        /// <summary>
        /// Lê o TYPE_INFO e o valor de um parâmetro
        /// </summary>
        private static object LeValor(BinaryReader leitor)
        {
            byte tipo = leitor.ReadByte();
            if (tipo == 0xE7 || tipo == 0xA7)
            { //NVARCHAR ou VARCHAR: tamanho máximo e collation
                int maximo = leitor.ReadUInt16();
                leitor.ReadBytes(5);
                byte[] texto = maximo == 0xFFFF ? LePlp(leitor) : LeCurto(leitor);
                if (texto == null)
                    return DBNull.Value;
                return (tipo == 0xE7 ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(texto);
            }
            if (tipo != 0x26 && tipo != 0x68 && tipo != 0x6D && tipo != 0x6C && tipo != 0x6F)
                throw new NotSupportedException(string.Format("Tipo TDS 0x{0:X2} não suportado", tipo));

            leitor.ReadByte(); // tamanho máximo
            byte escala = 0;
            if (tipo == 0x6C)
            { //NUMERICN: precisão e escala
                leitor.ReadByte();
                escala = leitor.ReadByte();
            }
            byte[] v = leitor.ReadBytes(leitor.ReadByte());
            if (v.Length == 0)
                return DBNull.Value;
            switch (tipo)
            {
                case 0x26: //INTN
                    return v.Length == 1 ? v[0] : v.Length == 2 ? BitConverter.ToInt16(v, 0) : v.Length == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
                case 0x68: //BITN
                    return v[0] != 0;
                case 0x6D: //FLTN
                    return v.Length == 4 ? BitConverter.ToSingle(v, 0) : (object)BitConverter.ToDouble(v, 0);
                case 0x6C: //NUMERICN: sinal e inteiro sem sinal
                    byte[] m = new byte[16];
                    Array.Copy(v, 1, m, 0, v.Length - 1);
                    return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), v[0] == 0, escala);
                default: //DATETIMN: dias desde 1900 e 1/300 de segundo (ou minutos, se curto)
                    DateTime dia = new DateTime(1900, 1, 1);
                    if (v.Length == 4)
                        return dia.AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2));
                    return dia.AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(BitConverter.ToUInt32(v, 4) * 10 / 3.0);
            }
        }

        private static byte[] LeCurto(BinaryReader leitor)
        {
            int tamanho = leitor.ReadUInt16();
            return tamanho == 0xFFFF ? null : leitor.ReadBytes(tamanho);
        }

        private static byte[] LePlp(BinaryReader leitor)
        {
            if (leitor.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream dados = new MemoryStream();
            for (int pedaco; (pedaco = leitor.ReadInt32()) > 0; )
                dados.Write(leitor.ReadBytes(pedaco), 0, pedaco);
            return dados.ToArray();
        }
        #endregion metodos
    }

    /// <summary>
    /// Resposta do servidor (mensagem do tipo 0x04), montada token a token
    /// </summary>
    public class RespostaTds : BinaryWriter
    {
        #region consts
        public const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        private static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private const string SERVIDOR = "SQLite";
        #endregion consts

        public RespostaTds()
            : base(new MemoryStream(), Encoding.Unicode)
        {
        }

        #region metodos
        /// <summary>
        /// PRELOGIN: versão e criptografia não suportada (0x02), ou seja, sem TLS
        /// </summary>
        public void PreLogin()
        {
            Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 0x02 });
        }

        /// <summary>
        /// Aceita qualquer login: ENVCHANGE da collation, LOGINACK (TDS 7.4) e DONE
        /// </summary>
        public void Login()
        {
            Write(new byte[] { 0xE3, 8, 0, 7, 5 });
            Write(COLLATION);
            Write((byte)0);
            Write((byte)0xAD);
            Write((ushort)(10 + SERVIDOR.Length * 2));
            Write(new byte[] { 1, 0x74, 0, 0, 4 });
            BVarChar(SERVIDOR);
            Write(new byte[] { 15, 0, 0, 0 });
            Fim(DONE, 0, 0);
        }

        /// <summary>
        /// COLMETADATA: todas as colunas vão como NVARCHAR(MAX) anulável
        /// </summary>
        public void Colunas(IDataRecord registro)
        {
            Write((byte)0x81);
            Write((ushort)registro.FieldCount);
            for (int i = 0; i < registro.FieldCount; i++)
            {
                Write(0);
                Write((ushort)1);
                Write((byte)0xE7);
                Write((ushort)0xFFFF);
                Write(COLLATION);
                BVarChar(registro.GetName(i));
            }
        }

        /// <summary>
        /// ROW: cada valor como texto em partes (PLP)
        /// </summary>
        public void Linha(IDataRecord registro)
        {
            Write((byte)0xD1);
            for (int i = 0; i < registro.FieldCount; i++)
            {
                object valor = registro.GetValue(i);
                if (valor is DBNull)
                {
                    Write(ulong.MaxValue);
                    continue;
                }
                byte[] texto = Encoding.Unicode.GetBytes(Convert.ToString(valor, CultureInfo.InvariantCulture));
                Write((ulong)texto.Length);
                if (texto.Length > 0)
                {
                    Write(texto.Length);
                    Write(texto);
                }
                Write(0);
            }
        }

        /// <summary>
        /// ERROR: o cliente lança SqlException com esta mensagem
        /// </summary>
        public void Erro(string mensagem)
        {
            Write((byte)0xAA);
            Write((ushort)(14 + mensagem.Length * 2 + SERVIDOR.Length * 2));
            Write(50000);
            Write((byte)1);
            Write((byte)16);
            Write((ushort)mensagem.Length);
            Write(mensagem.ToCharArray());
            BVarChar(SERVIDOR);
            Write((byte)0);
            Write(1);
        }

        /// <summary>
        /// RETURNSTATUS: valor retornado pelo procedimento
        /// </summary>
        public void Retorno(int valor)
        {
            Write((byte)0x79);
            Write(valor);
        }

        /// <summary>
        /// DONE, DONEPROC ou DONEINPROC com o status e o número de linhas
        /// </summary>
        public void Fim(byte token, ushort status, long linhas)
        {
            Write(token);
            Write(status);
            Write((ushort)0);
            Write(linhas);
        }

        private void BVarChar(string texto)
        {
            Write((byte)texto.Length);
            Write(texto.ToCharArray());
        }

        /// <summary>
        /// Envia a resposta em pacotes de até 4096 bytes; o último leva o status 0x01
        /// </summary>
        public void Envia(Stream rede)
        {
            byte[] dados = ((MemoryStream)BaseStream).ToArray();
            int inicio = 0;
            for (byte pacote = 1; ; pacote++)
            {
                int tamanho = Math.Min(4096 - 8, dados.Length - inicio);
                bool ultimo = inicio + tamanho == dados.Length;
                rede.Write(new byte[] { 0x04, (byte)(ultimo ? 1 : 0), (byte)((tamanho + 8) >> 8), (byte)(tamanho + 8), 0, 0, pacote, 0 }, 0, 8);
                rede.Write(dados, inicio, tamanho);
                inicio += tamanho;
                if (ultimo)
                    return;
            }
        }
        #endregion metodos
    }
}
