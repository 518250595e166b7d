/*
 * Base response shape carrying a success flag and a message.
 */
using Polst.Model;
using System.Web;

namespace PolstWebApp.Model
{
    public class BaseModel
    {
        public bool Success { get; set; }

        public string Message { get; set; }        
    }
}
