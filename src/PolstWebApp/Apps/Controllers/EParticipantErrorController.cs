/*
 * Web API GET endpoint that returns the error list for one e-participant, identified by the route
 * id. On success it answers 200 with a model carrying the errors and Success set to true. Any
 * exception is caught, and the client gets 400.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Polst.BusinessLogic;
using Polst.BusinessLogic.WebAPI;
using PolstWebApp.Model;

namespace PolstWebApp.Apps.Controllers
{
    public class EParticipantErrorController : ApiController
    {
        // GET api/<controller>/5
        [HttpGet]
        public HttpResponseMessage Get(int id)
        {
            HttpResponseMessage response;
            EParticipantErrorGetModel EParticipantErrorModel = new EParticipantErrorGetModel();
            try
            {
                EParticipantProvider EParticipantProvider = new EParticipantProvider();
                EParticipantErrorModel.ParticipantErrors = EParticipantProvider.GetEParticipantErrors(id);
                EParticipantErrorModel.Success = true;
                response = Request.CreateResponse(HttpStatusCode.OK, EParticipantErrorModel);

            }
            catch (Exception)
            {
                EParticipantErrorModel.Success = false;
                EParticipantErrorModel.Message = Global._GenericExceptionMsg;
                // On failure the body is just the generic message string, not the model filled
                // above, so callers see two different body shapes depending on the status code.
                response = Request.CreateResponse(HttpStatusCode.BadRequest, Global._GenericExceptionMsg);

            }

            return response;
        }
    }
}
