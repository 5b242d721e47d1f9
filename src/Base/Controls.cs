using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using SpaceBuilder.Components;
using SpaceBuilder.Framework.Entities;

namespace SpaceBuilder.Controls.BaseClasses
{
    /// <summary>
    /// A control of a member's domain whose markup is a skin in the site's theme folder. The domain is the one
    /// that the request's address names as UserDomainName.
    /// </summary>
    public abstract class UserDomainThemedControl : Control, INamingContainer
    {
        private User currentUser;
        private User currentDomainUser;
        private Control skin;

        /// <summary>
        /// A skin that the host page names, in place of the control's own.
        /// </summary>
        public string SkinName { get; set; }
        public string ExternalSkinFileName { get; set; }

        /// <summary>
        /// Finds the skin's controls and attaches their handlers.
        /// </summary>
        protected abstract void AttachChildControls();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The subclass has named the skin by now; made here, view state and postback events reach its controls.
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            skin = this.Page.LoadControl("~/Themes/Default/" + this.ExternalSkinFileName);
            this.Controls.Add(skin);
            this.AttachChildControls();
        }

        /// <summary>
        /// Finds the skin's controls by their ids too, as if they stood in this control.
        /// </summary>
        protected override Control FindControl(string id, int pathOffset)
        {
            Control control = base.FindControl(id, pathOffset);
            if (control == null && skin != null) control = skin.FindControl(id.Substring(pathOffset));
            return control;
        }

        protected void SetPageTitle(string title)
        {
            this.Page.Title = title;
        }

        /// <summary>
        /// The signed-in member.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                if (currentUser == null) currentUser = Users.GetUser(HttpContext.Current.User.Identity.Name);
                return currentUser;
            }
        }

        public string CurrentUserDomainName
        {
            get { return HttpContext.Current.Request.QueryString["UserDomainName"]; }
        }

        /// <summary>
        /// The member who owns the domain, or null where the address names none that exists.
        /// </summary>
        public User CurrentDomainUser
        {
            get
            {
                if (currentDomainUser == null && !string.IsNullOrEmpty(CurrentUserDomainName)) currentDomainUser = Users.GetUser(CurrentUserDomainName);
                return currentDomainUser;
            }
        }

        public bool IsUserDomainOwner
        {
            get { return CurrentDomainUser != null && CurrentDomainUser.UserID == CurrentUser.UserID; }
        }
    }
}

namespace SpaceBuilder.Controls.Utils
{
    public enum StatusMessageType
    {
        Error,
        Success
    }

    /// <summary>
    /// Shows its text marked as an error or a success; hidden until the code shows it.
    /// </summary>
    public class StatusMessage : Control
    {
        public StatusMessage()
        {
            this.Visible = false;
        }

        public StatusMessageType MessageType { get; set; }
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "statusMessage " + MessageType.ToString().ToLowerInvariant());
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.WriteEncodedText(Text ?? string.Empty);
            writer.RenderEndTag();
        }
    }

    /// <summary>
    /// Links to each page of the current address, which carries the page's number as PageIndex; the address's
    /// other values stay.
    /// </summary>
    public class Pager : Control
    {
        public int TotalRecords { get; set; }
        public int PageSize { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            int pageCount = PageSize > 0 ? (TotalRecords + PageSize - 1) / PageSize : 0;
            if (pageCount < 2) return;

            int pageIndex = SBContext.Current.GetIntFromQueryString("PageIndex", 1);
            NameValueCollection query = HttpUtility.ParseQueryString(this.Context.Request.Url.Query);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "pager");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 1; i <= pageCount; i++)
            {
                query["PageIndex"] = i.ToString();
                if (i != pageIndex) writer.AddAttribute(HtmlTextWriterAttribute.Href, this.Context.Request.Path + "?" + query);
                writer.RenderBeginTag(i == pageIndex ? HtmlTextWriterTag.Span : HtmlTextWriterTag.A);
                writer.Write(i);
                writer.RenderEndTag();
                writer.Write(" ");
            }
            writer.RenderEndTag();
        }
    }
}
