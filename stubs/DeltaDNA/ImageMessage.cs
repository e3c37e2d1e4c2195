// Stand-in for the DeltaDNA SDK's ImageMessage: an image pop-up made from an engagement that carries an "image"; its art is on a server that cannot be reached.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
    public class ImageMessage
    {
        private readonly Dictionary<string, object> _image;

        private ImageMessage(Dictionary<string, object> image)
        {
            _image = image;
        }

        /// <summary>Raised when a button of the shown pop-up is pressed; a pop-up is never shown here.</summary>
        public event Action<EventArgs> OnAction;

        /// <summary>Null unless the engagement's response holds an "image" object.</summary>
        public static ImageMessage Create(Engagement engagement)
        {
            object image;
            if (engagement == null || !engagement.JSON.TryGetValue("image", out image) || !(image is Dictionary<string, object>))
            {
                return null;
            }
            return new ImageMessage((Dictionary<string, object>)image);
        }

        /// <summary>The image lives on DeltaDNA's servers, which are offline here: the fetch fails and the message never becomes ready.</summary>
        public void FetchResources()
        {
            Debug.LogWarning("[DDSDK] Image message resources could not be fetched from " + (_image.TryGetValue("url", out object url) ? url : "the image server") + ": offline.");
        }

        public bool IsReady()
        {
            return false;
        }

        public bool IsShowing()
        {
            return false;
        }

        /// <summary>Shows only a ready message, so nothing is shown.</summary>
        public void Show()
        {
        }

        public class EventArgs
        {
            public EventArgs(string id, string actionType, string actionValue)
            {
                ID = id;
                ActionType = actionType;
                ActionValue = actionValue;
            }

            public string ID { get; }
            public string ActionType { get; }
            public string ActionValue { get; }
        }
    }
}
