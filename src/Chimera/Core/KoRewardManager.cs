using System.Collections;

namespace Chimera.Core
{
    /// <summary>
    /// Hands out rewards: each one awarded is announced as "KoRewardManager:rewardAwarded" (parameter
    /// "reward"), for the game to grant.
    /// </summary>
    [KoModuleName("KoRewardManager")]
    public class KoRewardManager : KoNonBehaviourSingletonModule<KoRewardManager>
    {
        public const string EVENT_REWARD_AWARDED = "KoRewardManager:rewardAwarded";
        public const string PARAM_REWARD = "reward";

        public override IEnumerator LoadModule(LoadModuleContext context)
        {
            context.isSuccessful = true;
            yield break;
        }

        public void Award(KoReward reward)
        {
            KoEvents.DispatchEventWithNamedParameters(EVENT_REWARD_AWARDED, PARAM_REWARD, reward);
        }
    }
}
