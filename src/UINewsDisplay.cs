/*
 * Shows the news list. Awake shows a spinner, subscribes to TitleNewsManager.Fetched and starts a
 * fetch. Each Fetched replaces the container's children with one plate per item and hides the
 * spinner. Subscribing before Fetch means a result raised during that call is still received.
 */
using System.Collections.Generic;

using UnityEngine;

public class UINewsDisplay : MonoBehaviour
{
    [SerializeField] private ToggledUI _toggledUI;
    [SerializeField] private UINewsPlate _newsPlatePrefab;
    [SerializeField] private GameObject _loadingSpinner;
    [SerializeField] private Transform _container;

    private void Awake()
    {
        _loadingSpinner.SetActive(true);
        TitleNewsManager.Fetched += FetchedNews;
        TitleNewsManager.Fetch();
    }

    private void OnDestroy()
    {
        TitleNewsManager.Fetched -= FetchedNews;
    }

    private void FetchedNews(List<TitleNewsData> newsItems)
    {
        // Old plates are destroyed first, so a repeat fetch replaces the list instead of adding to
        // it.
        _container.DestroyChildren();

        foreach (var news in newsItems)
        {
            var plate = Instantiate(_newsPlatePrefab, _container);
            plate.Populate(news);
        }

        _loadingSpinner.SetActive(false);
    }
}
