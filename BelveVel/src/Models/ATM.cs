namespace BelveVel.Models
{
    /// <summary>
    /// BankCode and BankAccount are kept as text, so leading zeros survive.
    /// </summary>
    public class ATM
    {
        public ATM()
        {

        }

        public string BankName { get; set; }
        public string BankCode { get; set; }
        public string BankAccount { get; set; }
    }
}
