/*
 * Lists kinds of audio cue, from combat and reload events to menu selections and team voice lines,
 * numbered 0 to 23 in order.
 */
namespace Enums
{
    public enum AudioEventType
    {
        Damage,
        Death,
        Attack,
        Reload,
        Hit,
        Activate,
        ReloadFinished,
        Idle,
        Deactivate,
        ReloadLoop,
        Kill,
        Overclock,
        Consumable,
        Ability,
        Taunt,
        ReloadVoice,
        SelectWeapon,
        SelectAbility,
        Battle,
        Challenge,
        /// <summary>
        /// TeamSpeak1 to TeamSpeak4 are the last four members, 20 to 23.
        /// </summary>
        TeamSpeak1,
        TeamSpeak2,
        TeamSpeak3,
        TeamSpeak4,
    }
}
