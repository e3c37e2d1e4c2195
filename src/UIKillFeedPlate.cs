/*
 * Shows one kill feed entry, as killer and victim names on team coloured backgrounds with a death
 * icon, then fades it in, holds it and fades it out before returning it to the pool. Fading uses
 * FadeTo, inherited from UIBaseComponentController. Plates are reused, so Populate resets the
 * running timer and moves the plate to the end of its parent.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Utils;

public class UIKillFeedPlate : UIBaseComponentController
{
    [SerializeField] private Image _killerBG;
    [SerializeField] private Image _victimBG;
    [SerializeField] private TextMeshProUGUI _killerText;
    [SerializeField] private TextMeshProUGUI _victimText;
    [SerializeField] private Image _deathTypeImage;
    [SerializeField] private Sprite _suicideSprite;
    [SerializeField] private float _fadeInDuration  = 0.2f;
    [SerializeField] private float _fadeOutDuration = 0.3f;

    [SerializeField] private float _duration        = 3f;

    private void OnEnable()
    {
        // Asks for alpha 0 over 0 seconds so each reused plate starts at the faded-out end before
        // the fade in.
        FadeTo(0.0f, 0.0f);
    }

    public void Populate(DamageInfo info)
    {
        // Stops the fade coroutine of a previous use so it cannot despawn the plate mid display.
        StopAllCoroutines();
        // Last sibling puts the newest entry at the end of the layout.
        transform.SetAsLastSibling();

        switch (info.TypeOfDamage)
        {
            case Enums.DamageType.ByWeapon:
                // Needs both players; if either is null the fields keep their previous contents.
                if (info.Attacker != null && info.Victim != null)
                {
                    _killerBG.color = TeamColor(info.Attacker);
                    _victimBG.color = TeamColor(info.Victim);

                    _killerText.text = info.Attacker.NickName;
                    _victimText.text = info.Victim.NickName;

                    // pull out the icon
                    WeaponProfile weaponProfile = ProfileManager.Instance.GetWeaponProfile(info.DamagingGameItemLabel);
                    if (weaponProfile != null)
                    {
                        // If the weapon profile or its icon is not found, the previous sprite
                        // stays.
                        Sprite deathIcon = SkyVuResources.Instance.Load<Sprite>(weaponProfile.LoadingIconName);
                        if (deathIcon != null)
                        {
                            _deathTypeImage.sprite = deathIcon;
                        }
                    }
                }
            break;
            case Enums.DamageType.BySuicide:
                if (info.Victim != null)
                {
                    // For a suicide the victim's name goes in the killer slot and the victim slot
                    // is blanked.
                    _killerText.text = info.Victim.NickName;
                    _victimText.text = string.Empty;

                    _deathTypeImage.sprite = _suicideSprite;
                }
            break;
            default:
                // Any damage type other than weapon or suicide throws.
                throw new NotImplementedException("Type not implemented: " + info.TypeOfDamage);
        }

        StartCoroutine(ShowFadeEffect());
    }

    private Color TeamColor(PhotonPlayer player)
    {
        // Ally colour for players on the local player's team, opponent colour otherwise.
        return TeamManager.Instance.IsOnSameTeam(player, PhotonNetwork.player)
                                      ? Constants.TeamConstants.AllyColor
                                      : Constants.TeamConstants.OpponentColor;
    }

    /// <summary>
    /// With the default values the plate lives 0.2 plus 3 plus 0.3 seconds, 3.5 seconds in all,
    /// before despawning.
    /// </summary>
    private IEnumerator ShowFadeEffect()
    {
        yield return FadeTo(1.0f, _fadeInDuration);

        yield return new WaitForSeconds(_duration);

        yield return FadeTo(0.0f, _fadeOutDuration);

        SmartPool.Despawn(gameObject);
    }
}
