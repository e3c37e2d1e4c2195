/*
 * Timed-match game mode: it keeps all GameMode behaviour and only sets its Type to TimedMatch in
 * Awake, after the base setup.
 */
using Chimera.Utility;
using UnityEngine;

namespace Snails
{
    public class TimedMatch : GameMode
    {
        public TimedMatch()
        {
        }

        // MonoBehavior methods
        // -------------------------------------------------------------------------------

        protected override void Awake()
        {
            base.Awake();

            Type = Enums.GameModeType.TimedMatch;
        }
    }
}
