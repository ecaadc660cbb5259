using NLog;

namespace ExcelToSQLApplication.Controllers
{
    /// <summary>
    /// Holds the values of the next log row. NLog.config's database target reads them through
    /// ${gdc:...} and passes them to dbo.LTN, so the "Both" write that follows each call becomes one
    /// row of dbo.ProLog.
    /// </summary>
    class Nlog
    {
        public static Nlog nlog = new Nlog();

        public void Variables(int typ, string tresc, int nr)
        {
            GlobalDiagnosticsContext.Set("typ", typ);
            GlobalDiagnosticsContext.Set("tresc", tresc);
            GlobalDiagnosticsContext.Set("nr", nr);
            GlobalDiagnosticsContext.Set("spid", SQL.spid);
        }
    }
}
