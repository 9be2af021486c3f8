using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using AbApi.Models;
using AbCommons.Helper;
using AbCommons.Models;
using AbSettings;
using Newtonsoft.Json;

namespace AbApi
{
    /// <summary>
    /// Asks the maker's API (the address in the setting AbApiUrl) for the application's events and
    /// runs the registered handler of each.
    /// </summary>
    public class AbApiCall
    {
        private class Response
        {
            public List<AbApiEvent> Events { get; set; }
        }

        /// <summary>
        /// Milliseconds the API has to answer.
        /// </summary>
        private const int Timeout = 15000;

        private readonly AppInformation _information;

        /// <summary>
        /// A call for the application named in the shared settings (AbSettings.G.S).
        /// </summary>
        public AbApiCall()
        {
        }

        /// <summary>
        /// A call for the given application.
        /// </summary>
        public AbApiCall(AppInformation information)
        {
            _information = information;
        }

        public event EventHandler ApiCallFinished;

        /// <summary>
        /// What went wrong in the last call, one line each; empty when nothing did.
        /// </summary>
        public string Problems { get; private set; }

        /// <summary>
        /// Makes the call with the settings in force now, on a pool thread when inBackground is
        /// set; ApiCallFinished follows.
        /// </summary>
        public void Call(bool inBackground)
        {
            string url = G.S.AbApiUrl;
            Dictionary<string, string> parameter = new Dictionary<string, string> { { "method", "getEvents" } };
            Model.Api.AbApi.AddStandartParamter(ref parameter, _information ?? new AppInformation { AppName = G.S.AppName, Version = G.S.AppVersion });
            if (inBackground)
            {
                Task.Run(() => CallAndHandleEvents(url, parameter));
            }
            else
            {
                CallAndHandleEvents(url, parameter);
            }
        }

        private void CallAndHandleEvents(string url, Dictionary<string, string> parameter)
        {
            StringBuilder problems = new StringBuilder();
            try
            {
                Response response = JsonConvert.DeserializeObject<Response>(InternetHelper.GetRequest(url, parameter, Timeout).GetAwaiter().GetResult());
                if (response == null || response.Events == null)
                {
                    throw new FormatException("the answer holds no events");
                }

                foreach (AbApiEvent apiEvent in response.Events)
                {
                    HandleEvent(apiEvent, problems);
                }
            }
            catch (Exception ex)
            {
                problems.AppendLine("API call to " + url + " failed: " + ex.Message);
            }

            Problems = problems.ToString();
            ApiCallFinished?.Invoke(this, EventArgs.Empty);
        }

        private static void HandleEvent(AbApiEvent apiEvent, StringBuilder problems)
        {
            AbApiEventHandler handler = AbApiEventHandler.Create(apiEvent.Name);
            if (handler == null)
            {
                problems.AppendLine("No handler for event " + apiEvent.Name);
                return;
            }

            try
            {
                if (!handler.Execute(apiEvent))
                {
                    problems.AppendLine("Event " + apiEvent.Name + " is not valid");
                }
            }
            catch (Exception ex)
            {
                problems.AppendLine("Event " + apiEvent.Name + " failed: " + ex.Message);
            }
        }
    }
}
