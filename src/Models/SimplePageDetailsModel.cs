/*
 * Carries everything a page-details view needs: SEO metadata, the page text, a picture, switches
 * for social meta tags, a breadcrumb, tags and comments, plus an empty comment form. It derives
 * from the nopCommerce base entity model, so it also carries the page's entity id. Every member is
 * a plain settable property with no logic of its own.
 */
using Nop.Web.Framework.Mvc.ModelBinding;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Media;
using System;
using System.Collections.Generic;

namespace MelveVo.Plugin.Misc.CMSManager.Models
{
    public record SimplePageDetailsModel : BaseNopEntityModel
    {
        /// <summary>
        /// Starts both lists empty and creates the form and breadcrumb objects, so a view can loop
        /// over or bind them without null checks; PictureModel is not created here and stays null
        /// until assigned.
        /// </summary>
        public SimplePageDetailsModel()
        {
            Tags = new List<string>();
            Comments = new List<PageCommentModel>();
            AddNewComment = new AddPageCommentModel();
            Breadcrumb = new PageBreadCrumbModel();
        }

        public string MetaKeywords { get; set; }

        public string MetaDescription { get; set; }

        public string MetaTitle { get; set; }

        public string SeName { get; set; }

        public string Name { get; set; }

        public string Author { get; set; }

        public string ShortDescription { get; set; }

        public string FullDescription { get; set; }

        public PictureModel PictureModel { get; set; }

        public string CurrentStoreName { get; set; }

        public DateTime DateUserTimeZone { get; set; } 

        public bool OpenGraphMetaTags { get; set; } 

        public bool TwitterMetaTags { get; set; }

        public string LdJsonScript { get; set; }

        public PageBreadCrumbModel Breadcrumb { get; set; }

        /// <summary>
        /// Set separately from Comments, so nothing here keeps the two in step.
        /// </summary>
        public int NumberOfComments { get; set; }

        public bool AllowComments { get; set; }

        public IList<string> Tags { get; set; }

        public IList<PageCommentModel> Comments { get; set; }

        public AddPageCommentModel AddNewComment { get; set; }
    }
}
