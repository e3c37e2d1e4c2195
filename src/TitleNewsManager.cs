using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The title's news from PlayFab, newest first as PlayFab gives it.
/// </summary>
public static class TitleNewsManager
{
    public static event Action<List<TitleNewsData>> Fetched;

    public static void Init()
    {
    }

    public static void Fetch()
    {
        PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest(),
            result => Fetched?.Invoke(result.News.Select(news => new TitleNewsData(news.Title, news.Body, news.Timestamp)).ToList()),
            error => Debug.LogError("Title news fetch failed: " + error.ErrorMessage));
    }
}
