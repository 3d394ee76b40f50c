/*
 * Defines customer categories as an enum with explicit integer values from 0 to 75. Most early
 * members carry [Obsolete], so code that names them gets a compiler warning, while their integer
 * values still convert to and from the enum. A smaller set stays unmarked, such as the dealer and
 * specialist entries and the block from 60 to 75.
 */
using System;

namespace ActivityManager.Core.Models.Customer
{
    /// <summary>
    /// Each member has an explicit value, so renaming or reordering members leaves every member's
    /// integer unchanged.
    /// </summary>
    public enum CustomerTypes
    {
        /// <summary>
        /// [Obsolete] with no message or error flag produces warnings, not errors, so code using
        /// this member still compiles.
        /// </summary>
        [Obsolete]
        Unclassified = 0,

        [Obsolete]
        IndependentRepairer = 1,

        [Obsolete]
        Fleet = 2,

        [Obsolete]
        Trade = 3,

        [Obsolete]
        UnclassifiedJLR = 4,

        [Obsolete]
        UnclassifiedJaguar = 5,

        [Obsolete]
        BodyShopJaguar = 6,

        [Obsolete]
        PartsDistributorUKJaguar = 7,

        [Obsolete]
        FastFitJaguar = 8,

        [Obsolete]
        IMTJaguar = 9,

        [Obsolete]
        IntragroupDealerJaguar = 10,

        [Obsolete]
        GlazingJaguar = 11,

        [Obsolete]
        LocalAuthorityJaguar = 12,

        [Obsolete]
        OtherFranDealerJaguar = 13,

        [Obsolete]
        OwnersClubJaguar = 14,

        /// <summary>
        /// This is the first member without [Obsolete], so naming it raises no warning.
        /// </summary>
        JaguarDealer = 15,

        JaguarSpecialist = 16,


        #region LandRover

        [Obsolete]
        BodyShopLandRover = 17,

        [Obsolete]
        PartsDistributorUKLandRover = 18,

        [Obsolete]
        FastFitLandRover = 19,

        [Obsolete]
        IMTLandRover = 20,

        [Obsolete]
        IntragroupDealerLandRover = 21,

        [Obsolete]
        GlazingLandRover = 22,

        [Obsolete]
        LocalAuthorityLandRover = 23,

        [Obsolete]
        OtherFranDealerLandRover = 24,

        [Obsolete]
        OwnersClubLandRover = 25,

        LandRoverDealer = 26,

        LandRoverSpecialist = 27,

        #endregion

        [Obsolete]
        NonQualifyingJaguar = 28,

        [Obsolete]
        OtherJaguar = 29,

        [Obsolete]
        NonQualifyingLandRover = 30,

        [Obsolete]
        OtherLandRover = 31,

        [Obsolete]
        ExportJaguar = 32,

        [Obsolete]
        VanCashSalesJaguar = 33,

        [Obsolete]
        ExportLandRover = 34,

        [Obsolete]
        VanCashSalesLandRover = 35,





        /// <summary>
        /// Numbering jumps from 35 to 40. Casting 36 to 39 gives a value that Enum.IsDefined
        /// rejects and ToString prints as a bare number.
        /// </summary>
        BodyShop = 40,

        [Obsolete]
        PartsDistributorUK = 41,

        FastFit = 42,

        IMT = 43,

        [Obsolete]
        IntraGroupDealer = 44,

        [Obsolete]
        Glazing = 45,

        [Obsolete]
        LocalAuthority = 46,

        [Obsolete]
        OtherFranDealer = 47,

        [Obsolete]
        OwnersClub = 48,

        [Obsolete]
        NonQualifying = 49,

        [Obsolete]
        Other = 50,

        [Obsolete]
        Export = 51,

        [Obsolete]
        VanCashSales = 52,

        JLRSpecialist = 53,

        Collision = 54,

        Mechanical = 55,

        /// <summary>
        /// Numbering resumes at 60 after 55, leaving 56 to 59 unassigned. Every member from here to
        /// the end is unmarked.
        /// </summary>
        BMWMINIApprovedBodyshop = 60,

        NatRegBodyshop = 61,

        IndependentBodyshop = 62,

        SmartRepair = 63,

        ContractedProcurement = 64,

        FleetLeaseRepair = 65,

        UsedCarSupermarket = 66,

        BMWMINISpecialist = 67,

        EngineGearboxSpecialist = 68,

        FuelSpecialist = 69,

        IMTIndependentRepairer = 70,

        IndependentRepairGroup = 71,

        PartsDistributor = 72,

        /// <summary>
        /// Despite its name, this member has no [Obsolete] attribute, so using it gives no warning.
        /// </summary>
        ObsoleteBuyer = 73,

        FranchiseDealerRetailer = 74,

        IntraGroupDealerRetailer = 75,
    }
}
