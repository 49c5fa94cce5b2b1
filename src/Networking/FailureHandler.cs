/*
 * Shows server failures on an error canvas that starts hidden. The static constructor finds
 * "ErrorCanvas" and hides it, so the canvas must be in the scene when the class is first used.
 * Error id 8 carries a JSON body with title, colour and description. Id 0 carries plain text,
 * shown under a fixed red title through DisplayError. Other ids are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.IO;

namespace Networking
{
    sealed class FailureHandler : MessageHandlers<Failure>
    {
        private static readonly GameObject canvas;

        public override Message.MessageID ID { get { return Message.MessageID.FAILURE; } }

        static FailureHandler()
        {
            canvas = GameObject.Find("ErrorCanvas");
            canvas.SetActive(false);
        }

        internal static void DisplayError(string description)
        {
            // The canvas is activated before the searches below because GameObject.Find only
            // returns active objects.
            canvas.SetActive(true);

            GameObject errorTitle = GameObject.Find("ErrorTitle");
            errorTitle.GetComponent<UnityEngine.UI.Text>().text = "An Error Has Occurred...";
            errorTitle.GetComponent<UnityEngine.UI.Text>().color = Color.red;

            GameObject errorText = GameObject.Find("ErrorText");
            errorText.GetComponent<UnityEngine.UI.Text>().text = description;
        }

        protected override void HandlePacket(Failure packet, GameManager manager)
        {
            if (packet.ErrorId == 8)
            {
                JSONError contents;
                // The JSON keys are matched to the JSONError fields by name.
                using (JsonTextReader reader = new JsonTextReader(new StringReader(packet.ErrorDescription)))
                    contents = new JsonSerializer().Deserialize<JSONError>(reader);

                // Activated before the Find calls for the same reason as in DisplayError.
                canvas.SetActive(true);

                GameObject errorTitle = GameObject.Find("ErrorTitle");
                errorTitle.GetComponent<UnityEngine.UI.Text>().text = contents.title;

                Color color;
                // The hex is padded to eight digits: 0x00FF00FF gives "#00FF00FF", read as RRGGBBAA.
                // If parsing fails, the title keeps its current colour.
                if (ColorUtility.TryParseHtmlString("#" + contents.titleColor.ToString("X8"), out color))
                    errorTitle.GetComponent<UnityEngine.UI.Text>().color = color;

                GameObject errorText = GameObject.Find("ErrorText");
                errorText.GetComponent<UnityEngine.UI.Text>().text = contents.description;
            }
            else if (packet.ErrorId == 0)
                DisplayError(packet.ErrorDescription);
        }

        /// <summary>
        /// Holds the JSON body of an id 8 failure; titleColor is a packed 32-bit RRGGBBAA value.
        /// </summary>
        struct JSONError
        {
            public string title;
            public uint titleColor;
            public string description;
        }
    }
}
