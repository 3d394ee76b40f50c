/*
 * Helper methods for the AutoMapper profile that turn values into display icons and completion
 * colors. Icons come either from an existing enum value or name, or from an attachment's file
 * extension. Checklist colors follow one rule at two levels, whole claim and single section: gray
 * when there is nothing to check, red when nothing is completed, yellow when partly done, green
 * when fully done.
 */
namespace ActivityManager.Core.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Models.Agenda;
    using Models.Appointment;
    using Models.Attachments;
    using Models.CheckList;
    using Models.Common;
    using Models.Company;
    using Models.Customer;
    using Models.Dealer;
    using Models.Job;
    using Models.MeetingKeypoints;
    using Models.OpportunityCalculator;
    using Models.Visit;
    using ViewModels;



    using global::AutoMapper;
    using global::AutoMapper.Configuration.Annotations;
    using global::AutoMapper.Configuration;


    using AnyForms.Data.Models.V3;
    using Xamarin.Forms;
    using ActivityManager.Core.Models.Dropdown;
    using Validation;
    using Models.DynamicFields;
    using Newtonsoft.Json.Linq;





    public partial class AutoMapperProfile : Profile
    {
        #region Private Methods

        /// <summary>
        /// An enum value is returned as is. A non-empty string is parsed as a member name, so "PDF"
        /// gives PDF, and Enum.Parse throws if no member matches. Null, empty strings and any other
        /// type give Unknown.
        /// </summary>
        private Models.FontAwesomeIcon GetIcon(object item)
        {
            if (item is Models.FontAwesomeIcon icon)
                return icon;
            else if (item is string str && !string.IsNullOrEmpty(str))
                return (Models.FontAwesomeIcon)Enum.Parse(typeof(Models.FontAwesomeIcon), str);

            return Models.FontAwesomeIcon.Unknown;
        }

        /// <summary>
        /// A null model, an empty path or a path without an extension returns Unknown before any
        /// extension matching.
        /// </summary>
        private Models.FontAwesomeIcon GetIcon(AnyForms.Data.Models.V3.AttachmentModel s)
        {
            var icon = Models.FontAwesomeIcon.Unknown;
            if (s == null || string.IsNullOrEmpty(s.Path))
                return icon;

            // GetExtension keeps the leading dot, so "report.PDF" yields ".PDF", which is why
            // every case label starts with a dot.
            var extension = System.IO.Path.GetExtension(s.Path);
            if (string.IsNullOrEmpty(extension))
                return icon;

            // Lowercasing makes the match case-insensitive, so ".PDF" becomes ".pdf" and maps to
            // PDF.
            switch (extension.ToLower())
            {
                case ".pdf":

                    icon = Models.FontAwesomeIcon.PDF;
                    break;

                case ".jpg":
                case ".jpeg":
                case ".png":
                case ".tif":
                case ".tiff":
                case ".bmp":
                case ".heic":
                case ".heif":

                    icon = Models.FontAwesomeIcon.Image;
                    break;

                case ".doc":
                case ".docx":

                    icon = Models.FontAwesomeIcon.Word;
                    break;

                case ".xls":
                case ".xlsx":

                    icon = Models.FontAwesomeIcon.Excel;
                    break;

                case ".zip":
                case ".zipx":
                case ".7z":
                case ".rar":
                case ".arj":
                case ".tar":
                case ".tgz":

                    icon = Models.FontAwesomeIcon.Zip;
                    break;

                case ".mp3":
                case ".aac":
                case ".flac":
                case ".m4a":
                case ".m4p":
                case ".wav":

                    icon = Models.FontAwesomeIcon.Audio;
                    break;

                case ".avi":
                case ".webm":
                case ".mkv":
                case ".flv":
                case ".vob":
                case ".ogv":
                case ".mov":
                case ".wmv":
                case ".rmvb":
                case ".mp4":
                case ".3gp":

                    icon = Models.FontAwesomeIcon.Video;
                    break;

                // Any unlisted extension, such as ".txt", falls back to Unknown.
                default:

                    icon = Models.FontAwesomeIcon.Unknown;
                    break;
            }

            return icon;
        }

        /// <summary>
        /// Counts questions across all sections. For example, sections with 3 and 2 questions and 4
        /// completed give 5 items against 4 checked, so Yellow.
        /// </summary>
        private Color ClaimCompletionColor(List<Models.CheckList.SectionModel> sections)
        {
            if (sections == null || sections.Count == 0)
                return Color.Gray;

            var totalChecked = sections.Sum(x => x.Questions.Count(c => c.IsCompleted));
            // Zero completed gives Red even when the sections hold no questions at all, because
            // gray covers only a null or empty section list.
            if (totalChecked == 0)
                return Color.Red;
            
            var totalItems = sections.Sum(c => c.Questions.Count);
            if (totalItems != totalChecked)
                return Color.Yellow;

            return Color.Green;
        }

        /// <summary>
        /// Same color rule, applied to one section's question list.
        /// </summary>
        private Color SectionCompletionColor(List<Models.CheckList.QuestionModel> questions)
        {
            if (questions == null || questions.Count == 0)
                return Color.Gray;

            var totalChecked = questions.Count(x => x.IsCompleted);
            if (totalChecked == 0)
                return Color.Red;

            // For example, 3 questions with 1 completed give Yellow, and 3 of 3 completed give
            // Green.
            if (questions.Count != totalChecked)
                return Color.Yellow;

            return Color.Green;
        }

        #endregion
    }
}
