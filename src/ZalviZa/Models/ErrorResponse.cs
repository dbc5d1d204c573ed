/*
 * Error payload made of a numeric status and a message text.
 */
namespace ZalviZa.Models
{
    public class ErrorResponse
    {
        public int Status { get; set; }

        public string Message { get; set; }
    }
}
