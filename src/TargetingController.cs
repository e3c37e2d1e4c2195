/*
 * Cycles a target indicator through the targetables on each Tab press, skipping this object's own
 * TargetableController, and keeps the indicator on the chosen target every frame. The list is
 * re-read from the static TargetableController.Targetables in Start and each Update.
 */
using System.Collections.Generic;
using Constants;
using Snails;
using UnityEngine;

public class TargetingController : MonoBehaviour
{
    public List<TargetableController> Targetables;

    [SerializeField]
    Transform _targetIndicator;
    [SerializeField]
    TargetableController _currentTarget;

    TargetableController _me;

    void Start()
    {
        Targetables = TargetableController.Targetables;
        HideTargetIndicator();
        _me = GetComponent<TargetableController>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            _currentTarget = TargetableController.NextClosestTargetable(_currentTarget, transform.position);

            // If the pick is this object, one more call moves past it; a null result hides the
            // indicator.
            if (_me != null && _currentTarget == _me)
            {
                _currentTarget = TargetableController.NextClosestTargetable(_currentTarget, transform.position);
            }

            if (_currentTarget == null)
            {
                HideTargetIndicator();
            }
            else
            {
                _targetIndicator.gameObject.SetActive(true);
            }
        }

        // Updated every frame so the indicator follows a moving target.
        if (_currentTarget != null)
            PositionTargetIndicatorOnTargetable(_currentTarget);

        Targetables = TargetableController.Targetables;
    }

    void PositionTargetIndicatorOnTargetable(TargetableController targetable)
    {
        _targetIndicator.transform.position = targetable.transform.position;
    }

    void HideTargetIndicator()
    {
        _targetIndicator.gameObject.SetActive(false);
    }
}
