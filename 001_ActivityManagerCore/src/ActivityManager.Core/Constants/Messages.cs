/*
 * Collects fixed English text shown to users in Messages and permission key strings in
 * RoleConstants. Both classes hold only const strings, so each value is copied into callers at
 * compile time. Messages covers the app name, dialog titles, button labels, loading text and
 * answer labels. RoleConstants covers keys for menu entries, appointment creation, bulk answer
 * options, attachment resubmission and per-platform device access.
 */
using System;

namespace ActivityManager.Core.Constants
{
    public static class Messages
    {
        public const string AppName = "Activity Manager";
        public const string NoClientId = "Please enter a Client and try again";
        /// <summary>
        /// Text_Ok below holds the same "OK" text as a separate constant, so changing one leaves
        /// the other unchanged.
        /// </summary>
        public const string Ok = "OK";
        public const string Cancel = "Cancel";
        public const string Attention = "Attention"; 
        public const string InternalServerError = "Internal Server Error";
        public const string Loading = "Loading...";
        public const string DownloadingFiles = "Downloading Files...";

        public const string Info = "Info";
        public const string Reset = "Reset";
        public const string Logs = "Logs";

        public const string SelectAction = "Select Action";

        public const string Text_No_Permissions = "You have no permission to use the storage";
        public const string Text_Ok = "OK";
        public const string Text_No_Application_To_Open = "You have no application to open this kind of file";

        public const string Required = "Required";

        /// <summary>
        /// Pass and Fail differ from Passed and Failed further down, so a comparison against one
        /// form never matches the other.
        /// </summary>
        public const string Pass = "Pass";

        public const string Fail = "Fail";

        public const string Let = "Let";
        
        /// <summary>
        /// Unlike the other labels, this value has no space between its words, so it matches only
        /// the exact string "NoAnswer".
        /// </summary>
        public const string NoAnswer = "NoAnswer";

        public const string Sandbox = "Sandbox mode";

        public const string Yes = "Yes";
        public const string No = "No";
        public const string Passed = "Passed";
        public const string Failed = "Failed";
    }

    /// <summary>
    /// Every value equals its own member name exactly, so nameof(RoleConstants.Menu_PriceEnquiry)
    /// and the constant's value are the same string.
    /// </summary>
    public static class RoleConstants
    {
        public const string Menu_OpportunityCalculator = "Menu_OpportunityCalculator";
        public const string Menu_SalesOpportunityCalculator = "Menu_SalesOpportunityCalculator";
        public const string Menu_PriceEnquiry = "Menu_PriceEnquiry";
        public const string Menu_PurchaseReport = "Menu_PurchaseReport";
        public const string Create_NewAppointment = "Create_NewAppointment";

        /// <summary>
        /// The option keys come in Pass and Fail pairs, one pair covering everything and one pair
        /// covering a single section.
        /// </summary>
        public const string Option_PassAll = "Option_PassAll";
        public const string Option_FailAll = "Option_FailAll";
        public const string Option_PassSection = "Option_PassSection";
        public const string Option_FailSection = "Option_FailSection";

        public const string Submitted_ReSubmitAttachments = "Submitted_ReSubmitAttachments";

        public const string Auth_Device_iOS = "Auth_Device_iOS";
        public const string Auth_Device_Android = "Auth_Device_Android";
        public const string Auth_Device_Windows = "Auth_Device_Windows";
    }
}
