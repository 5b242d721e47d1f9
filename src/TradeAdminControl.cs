/*
 * Base for the trade pages that checks access when a control is constructed. A member
 * administrator passes. Anyone else needs a non-empty user domain name, or UserDomainNotFound is
 * thrown, and must own that domain; otherwise the case goes to PermissionBase with
 * Authority_Groups.
 */
using SpaceBuilder.Controls.BaseClasses;
using SpaceBuilder.Framework.Entities;
using System.Web.UI;
using SpaceBuilder.Components;
using SpaceBuilder.Controls.Utils;
using System.Web;
using SpaceBuilder.Extendable;
using TunyNet.Utils;
using SpaceBuilder.Posts.Permissions;

namespace SpaceBuilder.Trades.Controls
{
    public abstract class TradeAdminControl : UserDomainThemedControl
    {
        public TradeAdminControl()
        {
            // The check runs in the constructor, before OnInit of any derived page.
            Authorize(this.CurrentUserDomainName);
        }

        protected virtual void Authorize(string userDomainName)
        {
            if (!this.CurrentUser.IsMemberAdministrator)
            {
                if (ValueHelper.IsNullOrEmpty(userDomainName))
                {
                    throw new SBException(SBExceptionType.UserDomainNotFound);
                }

                if (!this.IsUserDomainOwner)
                {
                    PermissionBase.RedirectOrExcpetion(SBExceptionType.Authority_Groups);
                }
            }
        }
    }
}
