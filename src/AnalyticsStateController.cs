/*
 * Ties analytics to this object's lifetime. Start passes the serialized DeltaDNA component to
 * AnalyticsManager.Init, and OnDestroy calls DeInit, which records logout and game-ended events.
 */
using Snails;
using UnityEngine;
using Chimera.Unity.LiveOps;
using Analytics;

public class AnalyticsStateController : MonoBehaviour
{
    [SerializeField]
    private GameManager _gameManager = null;
    [SerializeField]
    private KoDeltaDnaAPI _koDeltaDnaApi = null;

    void Start()
    {
        AnalyticsManager.Init(_koDeltaDnaApi);
    }

    void OnDestroy()
    {
        AnalyticsManager.DeInit();
    }
}
