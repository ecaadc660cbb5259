namespace ExcelToSQLApplication.Models
{
    public class UserLoginModel
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool isAdmin { get; set; }
    }
}
