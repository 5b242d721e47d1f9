using SpaceBuilder.Components;

namespace SpaceBuilder.Posts.Permissions
{
    public class PermissionBase
    {
        /// <summary>
        /// Refuses the request: the SBException ends it with the site's error response.
        /// </summary>
        public static void RedirectOrExcpetion(SBExceptionType exceptionType)
        {
            throw new SBException(exceptionType);
        }
    }
}
