/*
 * A news item built from a title, a timestamp and a JSON body. JsonFx reads Message and
 * ImageFileId from the body, and a body that fails to parse is logged and leaves both null.
 */
using UnityEngine;
using System;

public class TitleNewsData
{
    public string Title;
    public DateTime Timestamp;
    public string Message;
    public string ImageFileId;
    public TitleNewsData(string title, string body, DateTime timestamp)
    {
        Title = title;
        Timestamp = timestamp;
        try
        {
            TitleNewsSerializedData data = JsonFx.Json.JsonReader.Deserialize<TitleNewsSerializedData>(body);
            Message = data.Message;
            ImageFileId = data.ImageFileId;
        }
        catch (Exception)
        {
            Debug.LogErrorFormat("Error: Title News {0} Json format is not setup correctly!", title);
        }
    }
    [Serializable]
    public class TitleNewsSerializedData
    {
        public string Message;
        public string ImageFileId;
    }
}
