/*
 * Base of the typed replies: it carries the server's error code and message and classifies the
 * code. Any non-empty code is an error, user marks a user-level error, and noAuth marks a forced
 * logout, which BaseConnect's typed Request reports through its event.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    [DataContract]
    public class Response : IResponse
    {
        private const string UserLevelError = "user";
        private const string BadTokenError = "noAuth";

        [JsonProperty("error")]
        [DataMember]
        public string Error { get; set; }

        [JsonProperty("message")]
        [DataMember]
        public string ErrorMessage { get; set; }

        public bool IsError
        {
            get { return !string.IsNullOrEmpty(Error); }
        }

        public bool IsUserError
        {
            get { return !string.IsNullOrEmpty(Error) && Error.Equals(UserLevelError); }
        }

        public bool IsForceLogout
        {
            get { return !string.IsNullOrEmpty(Error) && Error.Equals(BadTokenError); }
        }

        /// <summary>
        /// Does nothing here; being virtual, it lets subclasses merge newer data.
        /// </summary>
        public virtual void Update(IResponse newObj)
        {
            
        }

        public override string ToString()
        {
            // Shows the error code when there is one, otherwise the default type name.
            return IsError ? Error : base.ToString();
        }
    }
}
