/*
 * Defines the enumerations the program uses for diagnostic actions, drive model kinds, drive
 * security states and self-test codes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using AlraRia;
using LormeVia;
using WDUtilities;

namespace PRIDETEC
{
    public enum DiagnosticOperations
    {
        /// <summary>
        /// Zero is the value an unset field of this type holds.
        /// </summary>
        None = 0,
        QuickTest,
        ExtensiveTest,
        WipeDrive,
        PassFailTest,
        Abort,
    }

    public enum DriveRadioButtonTypes
    {
        Unknown = 0,
        Desktop,
        Laptop,
        MyBookStudio,
        MyBookStudioLX,
        MyBookElite,
        MyBookEssential,
        MyPassportStudio,
        MyPassportElite,
        MyPassportEssential,
        MyPassport,
        MyBookLive,
        MyBookLiveDuo,
        MyBookWorldEdition,
        MyBookWorldEditionII,
        WDShareSpace,
        MyBook3,
        MyPassportOnyxEssential,
        MyPassportOnyxStudio,
        MyPassportOnyxEssential_0748,
        MyVenue,
        MyNetN600,
        MyNetN750,
        MyNetN900,
        MyNetN900Central
    }
    
    public enum SecurityState
    {
        /// <summary>
        /// The values are not contiguous, and 3 to 5 have no name, so a raw value in that range
        /// cast to this enum prints as a bare number.
        /// </summary>
        EncryptionOff = 0, 
        Locked = 1, 
        Unlocked = 2, 
        UnlocksExceeded = 6, 
        NoDEK = 7, 
        Invalid = 8
    }

    public enum SelfTestCodes
    {
        /// <summary>
        /// Each code is a distinct bit (1, 2, 4, 8), but the enum has no Flags attribute, so a
        /// combined value such as 3 has no named member.
        /// </summary>
        Short = 0x1, 
        Extended = 0x2, 
        Abort = 0x4, 
        Default = 0x8
    }
}
