/*
 * Defines a Workflow Foundation activity that runs one SQL Server command, either query text or a
 * stored procedure, and keeps what it produced in two string properties. When the runtime calls
 * Execute, CriaConexao builds a connection from the four connection properties. Execute then opens
 * it and creates a command from SQL, Tipo and Timeout. AdicionaParametrosConsulta attaches the
 * twenty numbered parameter slots, but only after ValidaParametros has checked that each slot's
 * name and type are filled together. The first column of each row of the first result set is
 * appended to RegistrosRetornados. For stored procedures, the integer return value is read into
 * ValorRetornado once the reader has closed, and the whole run completes inside that one
 * synchronous call.
 */
using System;
using System.Data.Common;
using System.Drawing.Design;
using System.ComponentModel;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data.SqlClient;
using System.Data;

namespace ALMETRO
{
    /// <summary>
    /// Derives from Activity so the workflow runtime schedules it and calls the Execute override;
    /// all configuration comes from properties set before the run, and the two result properties
    /// are written only by Execute through their private setters.
    /// </summary>
    public class SQLActivity : Activity
    {
        #region consts
        /// <summary>
        /// Execute finds the return-value parameter by this same name, so both uses must stay in
        /// step; if a NomePxx were given this name in a Text command, Contains in Execute would
        /// find that user parameter and copy its value into ValorRetornado.
        /// </summary>
        private const string PARAMETRO_RETORNO = "@__RETVALSP__";
        #endregion consts

        #region propriedades

        /// <summary>
        /// Caminho e port (separados por vírgula) para a conexão com o banco de dados
        /// Exemplo: 172.16.1.106,1433
        /// </summary>
        [Category("Banco - SQL Server")]
        [Description("Caminho do servidor de banco de dados que deverá ser contatado")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string CaminhoBanco
        {
            // Reads from the activity's dependency-property store rather than a field; the cast
            // yields null when nothing was ever set, and CriaConexao passes the value straight
            // into the connection string builder as the Server keyword.
            get { return ((string)(base.GetValue(CaminhoBancoProperty))); }
            set { base.SetValue(CaminhoBancoProperty, value); }
        }
        /// <summary>
        /// Registered as a dependency property, this value can be bound inside the workflow rather
        /// than only typed in; the registered name mirrors the CLR property name, a pattern every
        /// registration in this class follows.
        /// </summary>
        public static DependencyProperty CaminhoBancoProperty = DependencyProperty.Register("CaminhoBanco", typeof(string), typeof(SQLActivity));

        /// <summary>
        /// Nome do banco de dados utilizado pela conexão
        /// </summary>
        [Category("Banco - SQL Server")]
        [Description("Nome do banco de dados que deverá ser utilizado pela conexão criada")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeBanco
        {
            // Supplies the Database keyword of the connection string that CriaConexao builds, so
            // it chooses which database the command runs in.
            get { return ((string)(base.GetValue(NomeBancoProperty))); }
            set { base.SetValue(NomeBancoProperty, value); }
        }
        public static DependencyProperty NomeBancoProperty = DependencyProperty.Register("NomeBanco", typeof(string), typeof(SQLActivity));

        /// <summary>
        /// Usuário a utilizar para conectar no banco de dados
        /// </summary>
        [Category("Banco - SQL Server")]
        [Description("Usuário a utilizar para conectar no banco de dados")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Usuario
        {
            // Supplies the User Id keyword; with Senha it gives SQL Server authentication, since
            // CriaConexao never sets Integrated Security and the builder's default for it is
            // false.
            get { return ((string)(base.GetValue(UsuarioProperty))); }
            set { base.SetValue(UsuarioProperty, value); }
        }
        public static DependencyProperty UsuarioProperty = DependencyProperty.Register("Usuario", typeof(string), typeof(SQLActivity));

        /// <summary>
        /// Senha do usuário, para conexão ao banco de dados
        /// </summary>
        [Category("Banco - SQL Server")]
        [Description("Senha do usuário, para conexão ao banco de dados")]
        [Browsable(true)]
        [PasswordPropertyText(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Senha
        {
            // PasswordPropertyText masks the value only in the designer's property grid; the
            // stored value is an ordinary string that CriaConexao passes on as the Password
            // keyword.
            get { return ((string)(base.GetValue(SenhaProperty))); }
            set { base.SetValue(SenhaProperty, value); }
        }
        public static DependencyProperty SenhaProperty = DependencyProperty.Register("Senha", typeof(string), typeof(SQLActivity));

        /// <summary>
        /// Consulta ou nome da SP a executar
        /// </summary>
        [Category("Consulta")]
        [Description("Consulta ou nome da Stored Procedure a ser executada")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
        public string SQL { get; set; }

        /// <summary>
        /// Timeout a utilizar na hora de executar a consulta de fato
        /// </summary>
        [Category("Banco - SQL Server")]
        [Description("Timeout a ser utilizado para a consulta executada no banco de dados. Se deixado em branco, será utilizado o timeout padrão de 30 segundos")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int? Timeout { get; set; }

        /// <summary>
        /// Tipo de consulta (Text ou StoredProcedure)
        /// </summary>
        [Category("Consulta")]
        [Description("Tipo de consulta. Pode ser: SQL ou StoredProcedure")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CommandType Tipo { get; set; }

        /// <summary>
        /// Propriedade RegistrosRetornados
        /// Primeira coluna dos registros retornados
        /// </summary>
        [Category("Resultado")]
        [Description("Após a execução da consulta, essa propriedade contém os registros retornadas (apenas a primeira coluna de cada registro é retornada)")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string RegistrosRetornados
        {
            // Holds the text Execute accumulates, one line per row read; reading it before Execute
            // has run returns whatever the store holds, which is null if it was never set.
            get { return ((string)(base.GetValue(RegistrosRetornadosProperty))); }
            // Private setter, so only Execute writes this result while the workflow can still read
            // or bind to it.
            private set { base.SetValue(RegistrosRetornadosProperty, value); }
        }
        /// <summary>
        /// Hidden from designer serialization, so the result is not saved with the workflow
        /// definition and only has meaning at run time after Execute.
        /// </summary>
        public static DependencyProperty RegistrosRetornadosProperty = DependencyProperty.Register("RegistrosRetornados", typeof(string), typeof(SQLActivity));

        /// <summary>
        /// Valor retornado pela query
        /// vazio se o tipo de consulta for Text ou se a Sp não retornar nenhum valor
        /// </summary>
        [Category("Resultado")]
        [Description("Após a execução de um procedimento, esta propriedade contém o valor retornado pelo mesmo. Caso o tipo de consulta for Text ou caso o procedimento não retorne nenhum valor, este método retorna uma string vazia")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ValorRetornado
        {
            // After any Execute that completes, this is an empty string rather than null, because
            // Execute clears it before looking for the return parameter.
            get { return ((string)(base.GetValue(ValorRetornadoProperty))); }
            private set { base.SetValue(ValorRetornadoProperty, value); }
        }
        /// <summary>
        /// Its only writer is Execute, which sets it either to the empty string or to the
        /// procedure's return value as text.
        /// </summary>
        public static DependencyProperty ValorRetornadoProperty = DependencyProperty.Register("ValorRetornado", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 01
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 01")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP01 { get; set; }

        //Tipo do parâmetro 01
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 01")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP01 { get; set; }

        //Valor do parâmetro 01
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 01")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP01
        {
            // The value is the only part of parameter 01 held as a dependency property, so it can
            // be bound while NomeP01 and TipoP01 are plain auto-properties; the same split repeats
            // for slots 02 to 20.
            get { return ((string)(base.GetValue(ValorP01Property))); }
            set { base.SetValue(ValorP01Property, value); }
        }
        /// <summary>
        /// The value is always a string; AdicionaParametro receives it together with TipoP01, so
        /// any conversion to the declared DbType happens there or in the provider, not in this
        /// class.
        /// </summary>
        public static DependencyProperty ValorP01Property = DependencyProperty.Register("ValorP01", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 02
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 02")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP02 { get; set; }

        //Tipo do parâmetro 02
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 02")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP02 { get; set; }

        //Valor do parâmetro 02
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 02")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP02
        {
            get { return ((string)(base.GetValue(ValorP02Property))); }
            set { base.SetValue(ValorP02Property, value); }
        }
        public static DependencyProperty ValorP02Property = DependencyProperty.Register("ValorP02", typeof(string), typeof(SQLActivity));
        
        //Nome do parâmetro 03
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 03")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP03 { get; set; }

        //Tipo do parâmetro 03
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 03")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP03 { get; set; }

        //Valor do parâmetro 03
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 03")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP03
        {
            get { return ((string)(base.GetValue(ValorP03Property))); }
            set { base.SetValue(ValorP03Property, value); }
        }
        public static DependencyProperty ValorP03Property = DependencyProperty.Register("ValorP03", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 04
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 04")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP04 { get; set; }

        //Tipo do parâmetro 04
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 04")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP04 { get; set; }

        //Valor do parâmetro 04
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 04")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP04
        {
            get { return ((string)(base.GetValue(ValorP04Property))); }
            set { base.SetValue(ValorP04Property, value); }
        }
        public static DependencyProperty ValorP04Property = DependencyProperty.Register("ValorP04", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 05
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 05")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP05 { get; set; }

        //Tipo do parâmetro 05
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 05")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP05 { get; set; }

        //Valor do parâmetro 05
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 05")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP05
        {
            get { return ((string)(base.GetValue(ValorP05Property))); }
            set { base.SetValue(ValorP05Property, value); }
        }
        public static DependencyProperty ValorP05Property = DependencyProperty.Register("ValorP05", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 06
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 06")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP06 { get; set; }

        //Tipo do parâmetro 06
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 06")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP06 { get; set; }

        //Valor do parâmetro 06
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 06")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP06
        {
            get { return ((string)(base.GetValue(ValorP06Property))); }
            set { base.SetValue(ValorP06Property, value); }
        }
        public static DependencyProperty ValorP06Property = DependencyProperty.Register("ValorP06", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 07
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 07")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP07 { get; set; }

        //Tipo do parâmetro 07
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 07")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP07 { get; set; }

        //Valor do parâmetro 07
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 07")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP07
        {
            get { return ((string)(base.GetValue(ValorP07Property))); }
            set { base.SetValue(ValorP07Property, value); }
        }
        public static DependencyProperty ValorP07Property = DependencyProperty.Register("ValorP07", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 08
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 08")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP08 { get; set; }

        //Tipo do parâmetro 08
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 08")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP08 { get; set; }

        //Valor do parâmetro 08
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 08")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP08
        {
            get { return ((string)(base.GetValue(ValorP08Property))); }
            set { base.SetValue(ValorP08Property, value); }
        }
        public static DependencyProperty ValorP08Property = DependencyProperty.Register("ValorP08", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 09
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 09")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP09 { get; set; }

        //Tipo do parâmetro 09
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 09")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP09 { get; set; }

        //Valor do parâmetro 09
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 09")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP09
        {
            get { return ((string)(base.GetValue(ValorP09Property))); }
            set { base.SetValue(ValorP09Property, value); }
        }
        public static DependencyProperty ValorP09Property = DependencyProperty.Register("ValorP09", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 10
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 10")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP10 { get; set; }

        //Tipo do parâmetro 10
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 10")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP10 { get; set; }

        //Valor do parâmetro 10
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 10")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP10
        {
            get { return ((string)(base.GetValue(ValorP10Property))); }
            set { base.SetValue(ValorP10Property, value); }
        }
        public static DependencyProperty ValorP10Property = DependencyProperty.Register("ValorP10", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 11
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 11")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP11 { get; set; }

        //Tipo do parâmetro 11
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 11")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP11 { get; set; }

        //Valor do parâmetro 11
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 11")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP11
        {
            get { return ((string)(base.GetValue(ValorP11Property))); }
            set { base.SetValue(ValorP11Property, value); }
        }
        public static DependencyProperty ValorP11Property = DependencyProperty.Register("ValorP11", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 12
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 12")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP12 { get; set; }

        //Tipo do parâmetro 12
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 12")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP12 { get; set; }

        //Valor do parâmetro 12
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 12")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP12
        {
            get { return ((string)(base.GetValue(ValorP12Property))); }
            set { base.SetValue(ValorP12Property, value); }
        }
        public static DependencyProperty ValorP12Property = DependencyProperty.Register("ValorP12", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 13
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 13")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP13 { get; set; }

        //Tipo do parâmetro 13
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 13")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP13 { get; set; }

        //Valor do parâmetro 13
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 13")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP13
        {
            get { return ((string)(base.GetValue(ValorP13Property))); }
            set { base.SetValue(ValorP13Property, value); }
        }
        public static DependencyProperty ValorP13Property = DependencyProperty.Register("ValorP13", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 14
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 14")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP14 { get; set; }

        //Tipo do parâmetro 14
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 14")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP14 { get; set; }

        //Valor do parâmetro 14
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 14")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP14
        {
            get { return ((string)(base.GetValue(ValorP14Property))); }
            set { base.SetValue(ValorP14Property, value); }
        }
        public static DependencyProperty ValorP14Property = DependencyProperty.Register("ValorP14", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 15
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 15")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP15 { get; set; }

        //Tipo do parâmetro 15
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 15")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP15 { get; set; }

        //Valor do parâmetro 15
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 15")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP15
        {
            get { return ((string)(base.GetValue(ValorP15Property))); }
            set { base.SetValue(ValorP15Property, value); }
        }
        public static DependencyProperty ValorP15Property = DependencyProperty.Register("ValorP15", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 16
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 16")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP16 { get; set; }

        //Tipo do parâmetro 16
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 16")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP16 { get; set; }

        //Valor do parâmetro 16
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 16")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP16
        {
            get { return ((string)(base.GetValue(ValorP16Property))); }
            set { base.SetValue(ValorP16Property, value); }
        }
        public static DependencyProperty ValorP16Property = DependencyProperty.Register("ValorP16", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 17
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 17")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP17 { get; set; }

        //Tipo do parâmetro 17
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 17")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP17 { get; set; }

        //Valor do parâmetro 17
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 17")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP17
        {
            get { return ((string)(base.GetValue(ValorP17Property))); }
            set { base.SetValue(ValorP17Property, value); }
        }
        public static DependencyProperty ValorP17Property = DependencyProperty.Register("ValorP17", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 18
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 18")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP18 { get; set; }

        //Tipo do parâmetro 18
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 18")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP18 { get; set; }

        //Valor do parâmetro 18
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 18")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP18
        {
            get { return ((string)(base.GetValue(ValorP18Property))); }
            set { base.SetValue(ValorP18Property, value); }
        }
        public static DependencyProperty ValorP18Property = DependencyProperty.Register("ValorP18", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 19
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 19")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP19 { get; set; }

        //Tipo do parâmetro 19
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 19")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP19 { get; set; }

        //Valor do parâmetro 19
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 19")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP19
        {
            get { return ((string)(base.GetValue(ValorP19Property))); }
            set { base.SetValue(ValorP19Property, value); }
        }
        public static DependencyProperty ValorP19Property = DependencyProperty.Register("ValorP19", typeof(string), typeof(SQLActivity));

        //Nome do parâmetro 20
        [Category("Parâmetros")]
        [Description("Nome do parâmetro 20")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string NomeP20 { get; set; }

        //Tipo do parâmetro 20
        [Category("Parâmetros")]
        [Description("Tipo de dados do parâmetro 20")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DbType? TipoP20 { get; set; }

        //Valor do parâmetro 20
        [Category("Parâmetros")]
        [Description("Valor do parâmetro 20")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ValorP20
        {
            get { return ((string)(base.GetValue(ValorP20Property))); }
            set { base.SetValue(ValorP20Property, value); }
        }
        /// <summary>
        /// Slot 20 is the last one; supporting more parameters needs a new triple here plus
        /// matching lines in ValidaParametros and AdicionaParametrosConsulta, which list every slot
        /// by hand.
        /// </summary>
        public static DependencyProperty ValorP20Property = DependencyProperty.Register("ValorP20", typeof(string), typeof(SQLActivity));

        #endregion propriedades

        #region construtor
        /// <summary>
        /// Sets a default Name and Description after Activity's own constructor has run.
        /// </summary>
        public SQLActivity()
            : base()
        {
            // Workflow activity names must be unique within their workflow, so a second
            // SQLActivity placed alongside this one needs its Name changed from this default.
            Name = "SQLActivity";
            // Text shown for the activity in the designer; execution does not read it.
            Description = "Executa a consulta SQL informada no banco informado";
        }
        #endregion construtor

        #region metodos
        #region metodos privados
        /// <summary>
        /// Verifica se os parâmetros que buscam ser passados estão corretos
        /// Caso algum parâmetro tenha apenas o nome ou apenas o tipo preenchido, uma exceção é lançada
        /// </summary>
        private void ValidaParametros()
        {
            // Each slot is checked with an exclusive OR of "name present" and "type present": with
            // NomeP03 = "@id" and TipoP03 unset, true ^ false is true and an ArgumentNullException
            // named "TipoP03" is thrown; both set or both empty gives false and passes. ValorP03
            // is not checked, so a value without a name is silently ignored.
            ValidaParametroIndividual(NomeP01, TipoP01, "P01");
            ValidaParametroIndividual(NomeP02, TipoP02, "P02");
            ValidaParametroIndividual(NomeP03, TipoP03, "P03");
            ValidaParametroIndividual(NomeP04, TipoP04, "P04");
            ValidaParametroIndividual(NomeP05, TipoP05, "P05");
            ValidaParametroIndividual(NomeP06, TipoP06, "P06");
            ValidaParametroIndividual(NomeP07, TipoP07, "P07");
            ValidaParametroIndividual(NomeP08, TipoP08, "P08");
            ValidaParametroIndividual(NomeP09, TipoP09, "P09");
            ValidaParametroIndividual(NomeP10, TipoP10, "P10");
            ValidaParametroIndividual(NomeP11, TipoP11, "P11");
            ValidaParametroIndividual(NomeP12, TipoP12, "P12");
            ValidaParametroIndividual(NomeP13, TipoP13, "P13");
            ValidaParametroIndividual(NomeP14, TipoP14, "P14");
            ValidaParametroIndividual(NomeP15, TipoP15, "P15");
            ValidaParametroIndividual(NomeP16, TipoP16, "P16");
            ValidaParametroIndividual(NomeP17, TipoP17, "P17");
            ValidaParametroIndividual(NomeP18, TipoP18, "P18");
            ValidaParametroIndividual(NomeP19, TipoP19, "P19");
            ValidaParametroIndividual(NomeP20, TipoP20, "P20");
        }

        /// <summary>
        /// Verifica se o parâmetro em questão foi preenchido de maneira correta (nome e tipo ambos preenchidos ou ambos vazios)
        /// </summary>
        /// <param name="NomeParametro">Nome do parâmetro passado</param>
        /// <param name="TipoParametro">Tipo do parâmetro passado</param>
        /// <param name="ParametroTestado">Posição do parâmetro que está sendo testado (para debugging)</param>
        private void ValidaParametroIndividual(string NomeParametro, DbType? TipoParametro, string ParametroTestado)
        {
            //Lança uma exceção caso houver algum parâmetro e o outro não (ou seja: XOR)
            if (!string.IsNullOrEmpty(NomeParametro) ^ (TipoParametro.HasValue))
                throw new ArgumentNullException((TipoParametro.HasValue ? "Nome" : "Tipo") + ParametroTestado);
        }

        /// <summary>
        /// Adiciona os parâmetros desejados da consulta (caso tenham sido passados)
        /// </summary>
        private void AdicionaParametrosConsulta(DbCommand sql)
        {
            // Runs first so that TipoPxx.Value below is only reached for slots whose type is known
            // to be set; without it a name with no type would fail with an
            // InvalidOperationException from Nullable.Value instead of the named
            // ArgumentNullException.
            ValidaParametros();

            // A slot contributes a parameter only when its name is non-empty, so slots need not be
            // filled in sequence; filling 01 and 05 while leaving 02 to 04 empty adds exactly two
            // parameters.
            if(!string.IsNullOrEmpty(NomeP01))
                Funcoes.AdicionaParametro(sql, NomeP01, TipoP01.Value, ValorP01);

            if (!string.IsNullOrEmpty(NomeP02))
                Funcoes.AdicionaParametro(sql, NomeP02, TipoP02.Value, ValorP02);

            if (!string.IsNullOrEmpty(NomeP03))
                Funcoes.AdicionaParametro(sql, NomeP03, TipoP03.Value, ValorP03);

            if (!string.IsNullOrEmpty(NomeP04))
                Funcoes.AdicionaParametro(sql, NomeP04, TipoP04.Value, ValorP04);

            if (!string.IsNullOrEmpty(NomeP05))
                Funcoes.AdicionaParametro(sql, NomeP05, TipoP05.Value, ValorP05);

            if (!string.IsNullOrEmpty(NomeP06))
                Funcoes.AdicionaParametro(sql, NomeP06, TipoP06.Value, ValorP06);

            if (!string.IsNullOrEmpty(NomeP07))
                Funcoes.AdicionaParametro(sql, NomeP07, TipoP07.Value, ValorP07);

            if (!string.IsNullOrEmpty(NomeP08))
                Funcoes.AdicionaParametro(sql, NomeP08, TipoP08.Value, ValorP08);

            if (!string.IsNullOrEmpty(NomeP09))
                Funcoes.AdicionaParametro(sql, NomeP09, TipoP09.Value, ValorP09);

            if (!string.IsNullOrEmpty(NomeP10))
                Funcoes.AdicionaParametro(sql, NomeP10, TipoP10.Value, ValorP10);

            if (!string.IsNullOrEmpty(NomeP11))
                Funcoes.AdicionaParametro(sql, NomeP11, TipoP11.Value, ValorP11);

            if (!string.IsNullOrEmpty(NomeP12))
                Funcoes.AdicionaParametro(sql, NomeP12, TipoP12.Value, ValorP12);

            if (!string.IsNullOrEmpty(NomeP13))
                Funcoes.AdicionaParametro(sql, NomeP13, TipoP13.Value, ValorP13);

            if (!string.IsNullOrEmpty(NomeP14))
                Funcoes.AdicionaParametro(sql, NomeP14, TipoP14.Value, ValorP14);

            if (!string.IsNullOrEmpty(NomeP15))
                Funcoes.AdicionaParametro(sql, NomeP15, TipoP15.Value, ValorP15);

            if (!string.IsNullOrEmpty(NomeP16))
                Funcoes.AdicionaParametro(sql, NomeP16, TipoP16.Value, ValorP16);

            if (!string.IsNullOrEmpty(NomeP17))
                Funcoes.AdicionaParametro(sql, NomeP17, TipoP17.Value, ValorP17);

            if (!string.IsNullOrEmpty(NomeP18))
                Funcoes.AdicionaParametro(sql, NomeP18, TipoP18.Value, ValorP18);

            if (!string.IsNullOrEmpty(NomeP19))
                Funcoes.AdicionaParametro(sql, NomeP19, TipoP19.Value, ValorP19);

            // Slots are added in order 01 to 20, which is also the order in which they appear in
            // sql.Parameters.
            if (!string.IsNullOrEmpty(NomeP20))
                Funcoes.AdicionaParametro(sql, NomeP20, TipoP20.Value, ValorP20);

            // Only stored procedures get the extra return-value parameter; for Text commands none
            // is added, which is why ValorRetornado then stays empty.
            if (this.Tipo == CommandType.StoredProcedure)
            {
                // SQL Server procedure return values are integers, hence Int32; no input value is
                // needed because the server fills a ReturnValue parameter, and the parameter is
                // added explicitly at the end of this block once its Direction is set.
                DbParameter parametroRetorno = Funcoes.CriaParametro(sql, PARAMETRO_RETORNO, DbType.Int32, null);
                // Direction must be set before execution; a parameter otherwise defaults to Input,
                // and the procedure's return value would not be captured.
                parametroRetorno.Direction = ParameterDirection.ReturnValue;
                sql.Parameters.Add(parametroRetorno);
            }
        }
        #endregion metodos privados

        #region metodos protegidos
        /// <summary>
        /// Does all its work synchronously and returns Closed to tell the runtime the activity has
        /// finished; exceptions from connecting, validating or executing are not caught here, so
        /// they reach the runtime while the using blocks still dispose the reader and the
        /// connection.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // The using block closes the connection on every exit path, including an exception
            // thrown by ValidaParametros inside AdicionaParametrosConsulta.
            using (DbConnection conn = CriaConexao())
            {
                // Open is where a wrong server path, database name or credential first surfaces as
                // an exception, before any command is built.
                conn.Open();
                // CreateCommand ties the command to this open connection, so no separate
                // Connection assignment is needed.
                DbCommand sql = conn.CreateCommand();
                // For StoredProcedure this holds just the procedure name; for Text it holds the
                // full statement, which reaches the server as written, with values supplied only
                // through the numbered parameters.
                sql.CommandText = this.SQL;
                // Tipo decides how SQL is interpreted, and AdicionaParametrosConsulta also reads
                // it to decide whether the return-value parameter is added.
                sql.CommandType = this.Tipo;
                // Only an explicit Timeout overrides the command's default; a Timeout of 0 makes
                // SqlCommand wait without limit.
                if (this.Timeout != null)
                    sql.CommandTimeout = this.Timeout.Value;
                // Must run before ExecuteReader; if validation throws here, nothing has been sent
                // to the server yet.
                AdicionaParametrosConsulta(sql);
                // Only the first result set is read, since NextResult is never called. Each row
                // adds column 0 as text plus Environment.NewLine: rows 7 and 9 turn a null
                // RegistrosRetornados into "7" + NewLine + "9" + NewLine, because concatenating
                // with null acts like an empty string. A database NULL in column 0 becomes an
                // empty line, as DBNull's ToString returns an empty string.
                using (IDataReader registros = sql.ExecuteReader())
                    while (registros.Read())
                        this.RegistrosRetornados += registros.GetValue(0).ToString() + Environment.NewLine;

                // The reader's using block has ended before this point, which matters: SqlClient
                // fills output and return-value parameters only after the reader is closed, so
                // reading the return value inside the loop would still find it unset.
                this.ValorRetornado = string.Empty;
                // The parameter exists only when AdicionaParametrosConsulta added it for a stored
                // procedure, so Text commands skip this block and keep the empty string.
                if (sql.Parameters.Contains(PARAMETRO_RETORNO))
                { //Se existe o parâmetro de retorno
                    // Indexing by name returns the parameter object added in
                    // AdicionaParametrosConsulta, whose Value the provider filled when the reader
                    // closed.
                    Object parametroRetorno = sql.Parameters[PARAMETRO_RETORNO].Value;
                    // Both null and DBNull count as no return value and leave the empty string;
                    // otherwise the integer is stored as text, so a procedure ending in RETURN 5
                    // yields "5", and one that finishes without a RETURN reports 0 and yields "0".
                    if (parametroRetorno != null && !(parametroRetorno is DBNull))
                        this.ValorRetornado = parametroRetorno.ToString();
                }
            }
            // Reaching this line means the command ran, the connection has been disposed and both
            // result properties hold their final values.
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Cria uma conexão com o banco de dados
        /// </summary>
        /// <returns>Um objeto DbConnection pré-preenchido condizente com a conexão necessária</returns>
        private DbConnection CriaConexao()
        {
            // The builder turns the keyword assignments into a correctly quoted connection string,
            // so a Senha containing a semicolon stays one value instead of splitting into extra
            // keywords.
            SqlConnectionStringBuilder conexaoSqlServer = new SqlConnectionStringBuilder();
            // Server, Database and User Id are accepted synonyms of the builder's Data Source,
            // Initial Catalog and User ID keywords; a key name the builder does not recognise
            // would make the indexer throw ArgumentException.
            conexaoSqlServer["Server"] = CaminhoBanco;
            conexaoSqlServer["Database"] = NomeBanco;
            conexaoSqlServer["User Id"] = Usuario;
            conexaoSqlServer["Password"] = Senha;
            // Returns the connection unopened; Execute, as the caller, both opens it and disposes
            // it through its using block.
            return new SqlConnection(conexaoSqlServer.ConnectionString);
        }
        #endregion metodos protegidos
        #endregion metodos
    }
}
