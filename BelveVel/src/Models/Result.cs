/*
 * Response envelope: string code and message, with an untyped data payload that callers must cast.
 */
namespace BelveVel.Models
{
    public class Result
    {                    
        public Result()
        {

        }                    
        public string code { get; set; }
        public string message { get; set; }         
        public object data { get; set; }    
    }
}
