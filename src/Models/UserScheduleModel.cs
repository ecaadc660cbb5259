namespace ExcelToSQLApplication.Models
{
    public class UserScheduleModel
    {
        public int ScheduleId { get; set; }
        public int UserId { get; set; }
        public string Szablon { get; set; }
    }
}
