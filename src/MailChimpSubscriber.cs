using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Adds an email address to the MailChimp mailing list, through MailChimp's API (the data centre is
/// the API key's suffix). A failed post is only logged.
/// </summary>
public class MailChimpSubscriber : MonoBehaviour
{
    [SerializeField]
    private string _apiKey;

    [SerializeField]
    private string _listId;

    public void Subscribe(string email)
    {
        StartCoroutine(PostMember(email));
    }

    private IEnumerator PostMember(string email)
    {
        string dataCenter = _apiKey.Substring(_apiKey.LastIndexOf('-') + 1);
        var headers = new Dictionary<string, string>
        {
            { "Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("snails:" + _apiKey)) },
            { "Content-Type", "application/json" }
        };
        var member = new Member { email_address = email, status = "subscribed" };
        var post = new WWW(string.Format("https://{0}.api.mailchimp.com/3.0/lists/{1}/members", dataCenter, _listId),
            Encoding.UTF8.GetBytes(JsonUtility.ToJson(member)), headers);
        yield return post;

        if (!string.IsNullOrEmpty(post.error))
        {
            Debug.LogWarningFormat("[MailChimpSubscriber] Could not subscribe {0}: {1}", email, post.error);
        }
    }

    [Serializable]
    private class Member
    {
        public string email_address;
        public string status;
    }
}
