/*
 * Lists icons, each with an int value and three attributes: a display Description, an IconId
 * string, and an IconCategory that is the same text on every member. None is 0 and so is the
 * enum's default; every other value lies in 0xE000–0xF8FF, the Unicode Private Use Area, so each
 * fits in a single UTF-16 char. Several members share a value, and C# treats those members as the
 * same value, so turning such a value back into a name, or reading its attributes by name, cannot
 * tell them apart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ActivityManager.Core.Models;

namespace ActivityManager.Core.Models
{
    public enum FontAwesomeIcon
{
    /// <summary>
    /// Zero is what an unassigned FontAwesomeIcon field or default(FontAwesomeIcon) holds, so an
    /// icon that is never set reads as None.
    /// </summary>
    [Description("None")]
    [IconId("none")]
    [IconCategory("Web Application Icons")]
    None = 0,

    /// <summary>
    /// IconId strings have no single format: this one is a bare name, while others carry an "fa-"
    /// prefix or a style word such as "fal", "fa-light" or "fa-regular", so code reading IconId
    /// gets each string exactly as written.
    /// </summary>
    [Description("Sign In")]
    [IconId("sign-in")]
    [IconCategory("Web Application Icons")]
    SignIn = 0xf2f6,

    [Description("Sign Out")]
    [IconId("sign-out")]
    [IconCategory("Web Application Icons")]
    SignOut = 0xf2f5,

    [Description("Notifications")]
    [IconId("notifications")]
    [IconCategory("Web Application Icons")]
    Notifications = 0xf0f3,

    /// <summary>
    /// The member name and the Description differ here, so text taken from Description reads "Bars"
    /// while ToString gives "Hamburger".
    /// </summary>
    [Description("Bars")]
    [IconId("bars")]
    [IconCategory("Web Application Icons")]
    Hamburger = 0xf0c9,

    [Description("Arrow Left")]
    [IconId("arrow-left")]
    [IconCategory("Web Application Icons")]
    ArrowLeft = 0xf060,

    [Description("Arrow Right")]
    [IconId("arrow-right")]
    [IconCategory("Web Application Icons")]
    ArrowRight = 0xf061,

    [Description("Angle Left")]
    [IconId("angle-left")]
    [IconCategory("Web Application Icons")]
    AngleLeft = 0xf104,

    [Description("Angle Right")]
    [IconId("angle-right")]
    [IconCategory("Web Application Icons")]
    AngleRight = 0xf105,

    [Description("Circle")]
    [IconId("circle")]
    [IconCategory("Web Application Icons")]
    Circle = 0xf111,

    /// <summary>
    /// Plus and PlusNoCircle have different values (0xf055 and 0xf067), so they stay distinct
    /// members despite their similar names.
    /// </summary>
    [Description("Plus")]
    [IconId("fa-plus-circle")]
    [IconCategory("Web Application Icons")]
    Plus = 0xf055,

    [Description("PlusNoCircle")]
    [IconId("fal fa-plus")]
    [IconCategory("Web Application Icons")]
    PlusNoCircle = 0xf067,

    /// <summary>
    /// The Description says Notes while the IconId is "fa-list"; each attribute is read separately,
    /// so changing one does not change the other.
    /// </summary>
    [Description("Notes")]
    [IconId("fa-list")]
    [IconCategory("Web Application Icons")]
    Notes = 0xf249,

    [Description("Warning")]
    [IconId("fa-exclamation-triangle")]
    [IconCategory("Web Application Icons")]
    Warning = 0xf071,

    [Description("Home")]
    [IconId("fa-home")]
    [IconCategory("Web Application Icons")]
    Home = 0xf015,

    [Description("Long Arrow")]
    [IconId("long-arrow-right")]
    [IconCategory("Web Application Icons")]
    LongArrowRight = 0xf178,

    [Description("Save")]
    [IconId("fa-save")]
    [IconCategory("Web Application Icons")]
    Save = 0xf0c7,

    [Description("Sync")]
    [IconId("fa-sync")]
    [IconCategory("Web Application Icons")]
    Sync = 0xf021,

    [Description("Tick Double")]
    [IconId("fa-check-double")]
    [IconCategory("Web Application Icons")]
    TickDouble = 0xf560,

    [Description("Submit")]
    [IconId("submit")]
    [IconCategory("Web Application Icons")]
    Submit = 0xf0ee,

    [Description("Check Circle")]
    [IconId("fa-check-circle")]
    [IconCategory("Web Application Icons")]
    CheckCircle = 0xf058,

    [Description("Times Circle")]
    [IconId("fa-times-circle")]
    [IconCategory("Web Application Icons")]
    TimesCircle = 0xf057,

    [Description("Minus Circle")]
    [IconId("fa-minus-circle")]
    [IconCategory("Web Application Icons")]
    MinusCircle = 0xf056,

    [Description("Camera")]
    [IconId("fal fa-camera-alt")]
    [IconCategory("Web Application Icons")]
    Camera = 0xf030,

    [Description("PDF")]
    [IconId("fa-file-pdf")]
    [IconCategory("Web Application Icons")]
    PDF = 0xf1c1,

    [Description("Image")]
    [IconId("fa-file-image")]
    [IconCategory("Web Application Icons")]
    Image = 0xf1c5,

    [Description("Word")]
    [IconId("fa-file-word")]
    [IconCategory("Web Application Icons")]
    Word = 0xf1c2,

    [Description("Excel")]
    [IconId("fa-file-excel")]
    [IconCategory("Web Application Icons")]
    Excel = 0xf1c3,

    [Description("Zip")]
    [IconId("fa-file-archive")]
    [IconCategory("Web Application Icons")]
    Zip = 0xf1c6,

    [Description("Audio")]
    [IconId("fa-file-audio")]
    [IconCategory("Web Application Icons")]
    Audio = 0xf1c7,

    [Description("Video")]
    [IconId("fa-file-video")]
    [IconCategory("Web Application Icons")]
    Video = 0xf1c8,

    [Description("Trash")]
    [IconId("fal fa-trash-alt")]
    [IconCategory("Web Application Icons")]
    Trash = 0xf2ed,

    [Description("Unknown")]
    [IconId("fa-question-square")]
    [IconCategory("Web Application Icons")]
    Unknown = 0xf2fd,

    /// <summary>
    /// The Description "Times" and the IconId "fal fa-times" differ from the member name, so
    /// Enum.Parse finds this member by "X" but not by "Times".
    /// </summary>
    [Description("Times")]
    [IconId("fal fa-times")]
    [IconCategory("Web Application Icons")]
    X = 0xf00d,

    [Description("Engine Warning")]
    [IconId("fal fa-engine-warning")]
    [IconCategory("Web Application Icons")]
    EngineWarning = 0xf5f2,

    [Description("Car Bump")]
    [IconId("fal fa-car-bump")]
    [IconCategory("Web Application Icons")]
    CarBump = 0xf5e0,

    [Description("Cogs")]
    [IconId("fal fa-cogs")]
    [IconCategory("Web Application Icons")]
    Cogs = 0xf085,

    [Description("Oil Temp")]
    [IconId("fal fa-oil-temp")]
    [IconCategory("Web Application Icons")]
    OilTemp = 0xf614,

    [Description("Plug")]
    [IconId("fal fa-plug")]
    [IconCategory("Web Application Icons")]
    Plug = 0xf1e6,

    [Description("Calendar")]
    [IconId("fal fa-calendar-alt")]
    [IconCategory("Web Application Icons")]
    Calendar = 0xf073,

    [Description("Tasks")]
    [IconId("fal fa-tasks")]
    [IconCategory("Web Application Icons")]
    Tasks = 0xf0ae,

    [Description("User")]
    [IconId("fal fa-user-alt")]
    [IconCategory("Web Application Icons")]
    User = 0xf406,

    [Description("Calculator")]
    [IconId("fal fa-calculator")]
    [IconCategory("Web Application Icons")]
    Calculator = 0xf1ec,

    [Description("Calendar Plus")]
    [IconId("fal fa-calendar-plus")]
    [IconCategory("Web Application Icons")]
    CalendarPlus = 0xf271,

    [Description("File Edit")]
    [IconId("fal fa-file-edit")]
    [IconCategory("Web Application Icons")]
    FileEdit = 0xf31c,

    [Description("List UL")]
    [IconId("fal fa-list-ul")]
    [IconCategory("Web Application Icons")]
    ListUL = 0xf0ca,

    [Description("List OL")]
    [IconId("fal fa-list-ol")]
    [IconCategory("Web Application Icons")]
    ListOL = 0xf0cb,

    [Description("Info Square")]
    [IconId("fal fa-info-square")]
    [IconCategory("Web Application Icons")]
    InfoSquare = 0xf30f,

    [Description("Receipt")]
    [IconId("fal fa-receipt")]
    [IconCategory("Web Application Icons")]
    Receipt = 0xf543,

    [Description("Play")]
    [IconId("fal fa-play")]
    [IconCategory("Web Application Icons")]
    Play = 0xf04b,

    [Description("Address Card")]
    [IconId("fal fa-address-card")]
    [IconCategory("Web Application Icons")]
    AddressCard = 0xf2bb,

    [Description("Clipboard List")]
    [IconId("fal fa-clipboard-list")]
    [IconCategory("Web Application Icons")]
    ClipboardList = 0xf46d,

    [Description("Clipboard List Check")]
    [IconId("fal fa-clipboard-list-check")]
    [IconCategory("Web Application Icons")]
    ClipboardListCheck = 0xf737,

    [Description("Eye")]
    [IconId("fal fa-eye")]
    [IconCategory("Web Application Icons")]
    Eye = 0xf06e,

    [Description("Eye Slash")]
    [IconId("fal fa-eye-slash")]
    [IconCategory("Web Application Icons")]
    EyeSlash = 0xf070,

    [Description("Oil Can")]
    [IconId("fal fa-oil-can")]
    [IconCategory("Web Application Icons")]
    OilCan = 0xf613,

    /// <summary>
    /// C# hex literals ignore letter case, so 0xF63A is the same number as 0xf63a used elsewhere in
    /// this enum.
    /// </summary>
    [Description("Traffic Light Stop")]
    [IconId("fal fa-traffic-light-stop")]
    [IconCategory("Web Application Icons")]
    TrafficLightStop = 0xF63A,

    [Description("Filter")]
    [IconId("fal fa-filter")]
    [IconCategory("Web Application Icons")]
    Filter = 0xf0b0,

    [Description("Key")]
    [IconId("fal fa-key")]
    [IconCategory("Web Application Icons")]
    Key = 0xf084,

    [Description("Light Bulb")]
    [IconId("fal fa-lightbulb")]
    [IconCategory("Web Application Icons")]
    LightBulb = 0xf0eb,

    [Description("Car Side")]
    [IconId("fal fa-car-side")]
    [IconCategory("Web Application Icons")]
    CarSide = 0xf5e4,

    [Description("Hand Holding Box")]
    [IconId("fal fa-hand-holding-box")]
    [IconCategory("Web Application Icons")]
    HandHoldingBox = 0xf47b,

    [Description("User Plus")]
    [IconId("fal fa-user-plus")]
    [IconCategory("Web Application Icons")]
    UserPlus = 0xf234,

    [Description("File Alt")]
    [IconId("fal fa-file-alt")]
    [IconCategory("Web Application Icons")]
    FileAlt = 0xf15c,

    [Description("Chart Bar")]
    [IconId("fal fa-chart-bar")]
    [IconCategory("Web Application Icons")]
    ChartBar = 0xf080,

    [Description("File Upload")]
    [IconId("fal fa-file-upload")]
    [IconCategory("Web Application Icons")]
    FileUpload = 0xf574,

    [Description("Full Signal")]
    [IconId("fal fa-signal")]
    [IconCategory("Web Application Icons")]
    FullSignal = 0xf012,

    [Description("File Download")]
    [IconId("fal fa-file-download")]
    [IconCategory("Web Application Icons")]
    FileDownload = 0xf56d,

    [Description("Map Marker Alt")]
    [IconId("fal fa-map-marker-alt")]
    [IconCategory("Web Application Icons")]
    MapMarkerAlt = 0xf3c5,

    [Description("Clock")]
    [IconId("fal fa-clock")]
    [IconCategory("Web Application Icons")]
    Clock = 0xf017,

    [Description("Car Battery")]
    [IconId("fal fa-car-battery")]
    [IconCategory("Web Application Icons")]
    CarBattery = 0xf5df,

    /// <summary>
    /// 0xe1ae is 57774 in decimal; this is the number stored and compared at run time, and like
    /// every value here it is below 0x10000.
    /// </summary>
    [Description("High Definition")]
    [IconId("fa-light fa-high-definition")]
    [IconCategory("Web Application Icons")]
    HD = 0xe1ae,

    [Description("High Definition")]
    [IconId("fa-light fa-rotate-exclamation")]
    [IconCategory("Web Application Icons")]
    RotateExclamation = 0xe23c,

    [Description("Tally")]
    [IconId("fa-light fa-tally")]
    [IconCategory("Web Application Icons")]
    Tally = 0xf69c,


    [Description("Car Wrench")]
    [IconId("fa-light fa-car-wrench")]
    [IconCategory("Web Application Icons")]
    CarWrench = 0xf5e3,

    /// <summary>
    /// ScrewdriverWrench and Tools are both 0xF7D9, so FontAwesomeIcon.Tools ==
    /// FontAwesomeIcon.ScrewdriverWrench is true, and ToString on that value returns one of the two
    /// names with no fixed choice.
    /// </summary>
    [Description("Screwdriver Wrench")]
    [IconId("fa-light fa-screwdriver-wrench")]
    [IconCategory("Web Application Icons")]
    ScrewdriverWrench = 0xF7D9,

    /// <summary>
    /// Its IconId differs from ScrewdriverWrench's, yet because the two share a value, a lookup
    /// that goes from value to name to attribute may return either IconId.
    /// </summary>
    [Description("Tools")]
    [IconId("fa-light fa-tools")]
    [IconCategory("Web Application Icons")]
    Tools = 0xF7D9,

    [Description("Paperclip")]
    [IconId("fa-light fa-paperclip")]
    [IconCategory("Web Application Icons")]
    Paperclip = 0xf0c6,

    [Description("List Alt")]
    [IconId("fa-light fa-list-alt")]
    [IconCategory("Web Application Icons")]
    ListAlt = 0xf022,

    [Description("Hashtag")]
    [IconId("fa-light fa-hashtag")]
    [IconCategory("Web Application Icons")]
    Hashtag = 0xf292,

    /// <summary>
    /// Shares 0xf111 with Circle but carries a "fa-regular" IconId; once held as a number, the two
    /// members are one value.
    /// </summary>
    [Description("Circle Regular")]
    [IconId("fa-regular fa-circle")]
    [IconCategory("Web Application Icons")]
    CircleRegular = 0xf111,

    /// <summary>
    /// Has the same value and the same IconId as Paperclip, so only the name and the Description
    /// differ, and ToString on this value may give either name.
    /// </summary>
    [Description("Attachment")]
    [IconId("fa-light fa-paperclip")]
    [IconCategory("Web Application Icons")]
    Attachment = 0xf0c6,
}
}
