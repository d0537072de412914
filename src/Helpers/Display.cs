using Xamarin.Forms;
using Newtonsoft.Json;
using iService.Connector.Client;
using iService.Models;
using iService.Views.Dialogs.Services.Implementation;
using iService.Resources;

namespace iService.Helpers
{
    /// <summary>
    /// Class to display messages to the user
    /// </summary>
    public class Display
    {
        /// <summary>
        /// Error message returned by the lannevia server
        /// </summary>
        /// <param name="apiException">ApiException response</param>
        public static void ErrorMessage(ApiException apiException)
        {
            // Shows only the exception's own message under a fixed header, without reading
            // ErrorContent.
            DisplayMessage("Lannevia Error", apiException.Message, "OK");
        }

        /// <summary>
        /// Main display message used to show alert to the user
        /// </summary>
        /// <param name="apiException">ApiException response</param>
        public static void DisplayMessage(ApiException apiException)
        {
            // Three error shapes are tried in order and the first one that matches is shown. If
            // deserializing ErrorContent throws, the HTTP error text for ErrorCode is shown
            // instead.
            try
            {
                //Deserialize the error from the lannevia api to extract the message to display
                var loginErrors = JsonConvert.DeserializeObject<LoginErrors>(apiException.ErrorContent) as LoginErrors;
                // A login-style error counts only when its Error field is non-empty; otherwise the
                // next shape is tried.
                if (!string.IsNullOrEmpty(loginErrors?.Error))
                {
                    DisplayMessage(loginErrors?.Error, loginErrors?.Description, "OK");
                    return;
                } 
                //Deserialize the error from the Lannevia Api to extract the message to display
                var generalError = JsonConvert.DeserializeObject<GeneralError>(apiException.ErrorContent) as GeneralError;
                // The general error shape is used only when HasError is true, so a body that
                // merely parses is not enough.
                if (generalError != null && generalError.HasError == true)
                {
                    DisplayMessage(generalError.ErrorCode, generalError.ErrorMessage, "OK");
                    return;
                }
                //Deserialize the error from the Lannevia Api to extract the message to display
                var singleMessage1 = JsonConvert.DeserializeObject<SingleMessage>(apiException.ErrorContent) as SingleMessage;
                // A plain message is shown under a generic header because this shape carries no
                // error code.
                if (!string.IsNullOrEmpty(singleMessage1?.Message))
                {
                    DisplayMessage("Unknown error..", singleMessage1?.Message, "OK");
                    return;
                }
                // Reached when none of the shapes matched, so the body shown here is null or
                // empty.
                DisplayMessage("Unknown error..", singleMessage1?.Message, "OK");
            }
            //Catch if any errors occur with deserializing the api response
            catch (System.Exception )
            {
                //Return a HTTP error message to the end user
                DisplayMessage("HTTP Error " + apiException.ErrorCode, new HttpErrors().GetErrorCode(apiException.ErrorCode), "OK");
            }
        }

        /// <summary>
        /// Get an api reponse error and show a return message to the user
        /// </summary>
        /// <param name="header">Alert header</param>
        /// <param name="body">Alert body</param>
        /// <param name="ok">Text of the accept button</param>
        public static void DisplayMessage(string header, string body, string ok = "OK")
        {
            //Show the alert message on the main thread
            Device.BeginInvokeOnMainThread(async () => await new DialogService().ShowOkDialogAsync(header, body, ok));
        }

        /// <summary>
        /// Get an api reponse error related to a login and show a return message to the user
        /// </summary>
        /// <param name="apiException">ApiException response</param>
        public static void LoginErrorMessage(ApiException apiException)
        {
            try
            {
                //Deserialize the error from the lannevia api to extract the message to display 
                var loginErrors = JsonConvert.DeserializeObject<LoginErrors>(apiException.ErrorContent) as LoginErrors;
                
                //Check to see if invalid_grant to return a message
                switch (loginErrors?.Error)
                {
                    // The server's description is replaced by fixed text for a rejected username
                    // or password.
                    case "invalid_grant":
                        DisplayMessage("Login Error", "Username and/or password is incorrect.", "OK");
                        break;
                    case "invalid_client_id":
                        // loginErrors cannot be null here, because the switch matched a string
                        // value.
                        DisplayMessage("Client ID error", loginErrors.Description, "OK");
                        break;
                    default:
                        // Also covers a null loginErrors or a null Error, since a null switch
                        // value falls to default; the body may then be null.
                        DisplayMessage("Unknown Error", loginErrors?.Description, "OK");
                        break;
                }
            }
            //Catch if any errors occur with deserializing the api response
            catch (System.Exception )
            {
                //Return a HTTP error message to the end user
                DisplayMessage("HTTP Error", new HttpErrors().GetErrorCode(apiException.ErrorCode), "OK");
            }
        }
    }
}
