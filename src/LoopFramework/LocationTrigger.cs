/*
 * Sends an ad location to LoopWrapper as a pointcut named by the lowercased enum value, only when
 * the game has ads.
 */
namespace LoopFramework
{
    public class LocationTrigger
    {
        public static void Fire(AdsLocation location)
        {
            if (Game.Instance.HasADS)
            {
                Singleton<LoopWrapper>.Instance.TriggerPointcut(GetLocationString(location));
            }
        }

        public static string GetLocationString(AdsLocation location) {
            return location.ToString().ToLower();
        }
    }
}
