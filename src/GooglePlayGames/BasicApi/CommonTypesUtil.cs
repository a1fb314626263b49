/*
 * Treats a ResponseStatus as success only when its integer value is above zero.
 */
namespace GooglePlayGames.BasicApi
{
    public class CommonTypesUtil
    {
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            return ((int)status) > 0;
        }
    }

}
