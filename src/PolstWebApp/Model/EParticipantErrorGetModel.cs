/*
 * Response model adding a list of e-participant errors to the success flag and message.
 */
using Polst.BusinessLogic.WebAPI.Model;
using System.Collections.Generic;
using System.Web;

namespace PolstWebApp.Model
{
    public class EParticipantErrorGetModel : BaseModel
    {
        public List<EParticipantError> ParticipantErrors { get; set; }
    }
}
