/*
 * Holds string ids passed to popups and texts, grouped by prefix, plus four platform-dependent
 * ids. Each of the four properties picks one of three private ids on every read: mobile builds get
 * the Gallery id, OSX builds the Downloads id, and any other build the Desktop id. The public
 * values are const, so other assemblies compile the value in and must be rebuilt to see a change.
 */
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Constants
{
    public static class LocalizationIds
    {
        /// <summary>
        /// Ids in this group and the next have no prefix, unlike most of the ids below.
        /// </summary>
        public const string NeedUpdateApp = "Need Update Application";

        public const string Back = "Back";
        public const string Cancel = "Cancel";
        public const string Yes = "Yes";
        public const string No = "No";
        public const string Settings = "Settings";

        /// <summary>
        /// A format with one placeholder: filling it with 2 gives stng.Quality2.
        /// </summary>
        public const string QualityLevelFormat = "stng.Quality{0}";
        /// <summary>
        /// Used as it stands; unlike the entry above, it has no placeholder.
        /// </summary>
        public const string VegetationLevel = "stng.VegetationLevel#";

        /// <summary>
        /// A fixed id, not a format; nothing in it is filled in.
        /// </summary>
        public const string Step = "ttrl.Step0of1";

        public const string ConnectCamera = "wcm.ConnectCamera";

        /// <summary>
        /// The empty-field ids; only the chat one has a prefix.
        /// </summary>
        public const string EmptyEmail = "EmptyEmail";
        public const string EmptyPass = "EmptyPass";
        public const string EmptyChatName = "cht.EmptyChatName";
        public const string EmptyName = "EmptyName";
        public const string EmptyPrivacyPolicy = "EmptyPrivacyPolicy";
        public const string GoDownload = "Go download";
        public const string Guest = "Guest";
        public const string Login = "Login";
        public const string BadgePreparation = "BadgePreparation";

        /// <summary>
        /// ExitVoiceChatConfirm's value differs from its name, so search by the value when tracing
        /// where a text comes from.
        /// </summary>
        public const string ExitVoiceChatConfirm = "ExitVoiceChat";
        public const string LowInternet = "LowInternet";
        public const string TryAgain = "TryAgain";
        public const string InviteVoiceChat = "InviteVoiceChat";
        public const string JoinVoiceChat = "JoinVoiceChat";
        public const string MicrophonePermission = "MicrophonePermission";
        public const string EventVersionUpdated = "EventVersionUpdated";
        
        /// <summary>
        /// The actv. group; the platform-dependent card ids further down share this prefix.
        /// </summary>
        public const string YourBusinessCardSent = "actv.YourBusinessCardSent";
        public const string YouReceivedBusinessCard = "actv.YouReceivedBusinessCard";
        public const string GreetingCardSent = "actv.GreetingCardSent";
        public const string Greeting = "actv.Greeting";
        public const string OpenSite = "actv.OpenSite";
        public const string InExternalBrowser = "actv.InExternalBrowser";
        public const string InInternalBrowser = "actv.InInternalBrowser";
        public const string WonLottery = "actv.WonLottery";
        public const string YouReceivedGreetingCard = "actv.YouReceivedGreetingCard";

        /// <summary>
        /// Both bdg. ids; the three dots at the end of the first one are part of the value.
        /// </summary>
        public const string CompanyCategory = "bdg.CompanyCategory...";
        public const string SelectCompanyCategory = "bdg.SelectCompanyCategory";

        /// <summary>
        /// cmn. ids; the app classes use Loading, Quiting, Ok, Cool, DuplicateUsers, LimitUsers and
        /// the sanctions pair.
        /// </summary>
        public const string Connecting = "cmn.Connecting...";
        public const string Cool = "cmn.Cool";
        public const string DuplicateUsers = "cmn.DuplicateUsers";
        public const string Exit = "cmn.Exit";
        public const string LimitUsers = "cmn.LimitUsers";
        public const string Loading = "cmn.Loading...";
        public const string NetworkError = "cmn.NetworkError";
        public const string Ok = "cmn.Ok";
        public const string Quiting = "cmn.Quiting...";
        public const string Searching = "cmn.Searching...";
        public const string SureExit = "cmn.SureExit";
        public const string SanctionsOff = "cmn.SanctionsOff";
        public const string SanctionsOn = "cmn.SanctionsOn";
        public const string ToFullscreen = "cmn.ToFullscreen";
        public const string ToWindowed = "cmn.ToWindowed";

        /// <summary>
        /// ReLoginRequired's value spells ReloginRequired with a lower-case l, so match the value
        /// exactly.
        /// </summary>
        public const string AccountAlreadyRegistered = "lnch.AccountAlreadyRegistered";
        public const string AccountDeleted = "lnch.AccountDeleted";
        public const string AccountNotRegistered = "lnch.AccountNotRegistered";
        public const string BetterImageFile = "lnch.BetterImageFile";
        public const string ChoosePhoto = "lnch.ChoosePhoto";
        public const string LinkSentEmail = "lnch.LinkSentEmail";
        public const string Profile = "lnch.Profile";
        public const string ReLoginRequired = "lnch.ReloginRequired";
        public const string SureDeleteAccount = "lnch.SureDeleteAccount";
        public const string SureDeletePhoto = "lnch.SureDeletePhoto";
        public const string TryAnotherPassword = "lnch.TryAnotherPassword";
        public const string UseValidEmail = "lnch.UseValidEmail";

        /// <summary>
        /// Private ids, reached only through the YourPhotoSaved, YourVideoSaved, BusinessCardSaved
        /// and GreetingCardSaved properties below.
        /// </summary>
        private const string YourPhotoSavedGallery = "slf.YourPhotoSavedGallery";
        private const string YourPhotoSavedDownloads = "slf.YourPhotoSavedDownloads";
        private const string YourPhotoSavedDesktop = "slf.YourPhotoSavedDesktop";
        
        private const string YourVideoSavedGallery = "slf.YourVideoSavedGallery";
        private const string YourVideoSavedDownloads = "slf.YourVideoSavedDownloads";
        private const string YourVideoSavedDesktop = "slf.YourVideoSavedDesktop";

        private const string BusinessCardSavedGallery = "actv.BusinessCardSavedGallery";
        private const string BusinessCardSavedDownloads = "actv.BusinessCardSavedDownloads";
        private const string BusinessCardSavedDesktop = "actv.BusinessCardSavedDesktop";
        
        private const string GreetingCardSavedGallery = "actv.GreetingCardSavedGallery";
        private const string GreetingCardSavedDownloads = "actv.GreetingCardSavedDownloads";
        private const string GreetingCardSavedDesktop = "actv.GreetingCardSavedDesktop";
        
        /// <summary>
        /// Computed on each read rather than stored, so every call repeats the platform checks.
        /// </summary>
        public static string YourPhotoSaved
        {
            get
            {
                // Order matters: the mobile check wins over the OSX check, and a build that is
                // neither falls through to Desktop.
                if (ApplicationUtil.IsMobileCompilationPlatform)
                    return YourPhotoSavedGallery;
                else if (ApplicationUtil.IsOsxCompilationPlatform)
                    return YourPhotoSavedDownloads;
                else
                    return YourPhotoSavedDesktop;
            }
        }

        /// <summary>
        /// Same three-way choice as YourPhotoSaved, over the slf. video ids.
        /// </summary>
        public static string YourVideoSaved
        {
            get
            {
                if (ApplicationUtil.IsMobileCompilationPlatform)
                    return YourVideoSavedGallery;
                else if (ApplicationUtil.IsOsxCompilationPlatform)
                    return YourVideoSavedDownloads;
                else
                    return YourVideoSavedDesktop;
            }
        }

        /// <summary>
        /// Same choice, over the actv. business-card ids.
        /// </summary>
        public static string BusinessCardSaved
        {
            get
            {
                if (ApplicationUtil.IsMobileCompilationPlatform)
                    return BusinessCardSavedGallery;
                else if (ApplicationUtil.IsOsxCompilationPlatform)
                    return BusinessCardSavedDownloads;
                else
                    return BusinessCardSavedDesktop;
            }
        }
        
        /// <summary>
        /// Same choice, over the actv. greeting-card ids.
        /// </summary>
        public static string GreetingCardSaved
        {
            get
            {
                if (ApplicationUtil.IsMobileCompilationPlatform)
                    return GreetingCardSavedGallery;
                else if (ApplicationUtil.IsOsxCompilationPlatform)
                    return GreetingCardSavedDownloads;
                else
                    return GreetingCardSavedDesktop;
            }
        }
    }
}
