/*
 * Holds an error as a short message plus a longer description, both settable after construction.
 */
namespace MeldaRia
{
    public class Error
    {

        public Error(string message, string description)
        {
            Message = message;
            Description = description;
        }

        public string Message { get; set; }
        public string Description { get; set; }
    }
}
