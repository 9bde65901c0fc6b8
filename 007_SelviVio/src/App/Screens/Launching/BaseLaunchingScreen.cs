/*
 * Shared base for launch screens. It keeps the last typed email and password in static properties,
 * turns server failure kinds into popups, and loads the account to pick the next screen.
 * HandleFail always hides loading first. It then shows a confirm popup that offers a switch
 * between log-in and sign-up, or a plain message. The relogin message adds a button that updates
 * the account and then signs out to log-in. LoadAccountAndHandle sends a nameless account, or a
 * null result, to profile editing. Any other loaded account goes to events.
 */
using System;
using SelviVio.App.Apps;
using SelviVio.App.Modules.Launcher;
using SelviVio.App.Screens.Common;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Launching.EditInfo;
using SelviVio.App.Screens.Launching.Events;
using SelviVio.App.Screens.Launching.LogIn;
using SelviVio.App.Screens.Launching.SignUp;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Services.Server.Model.Enumerations;
using UnityEngine;

namespace SelviVio.App.Screens.Launching
{
    public class BaseLaunchingScreen : BaseSelviVioScreen<LaunchingApp>
    {
        /// <summary>
        /// These are static, so text typed on one launch screen is seen by any other launch screen
        /// that opens later, such as sign-up after log-in.
        /// </summary>
        protected static string LastInputEmail { get; set; } = string.Empty;
        protected static string LastInputPassword { get; set; } = string.Empty;

        protected static void ShowNeedUpdatePopup()
        {
            // Application.Quit runs after the popup action, even when no URL is set.
            Message.Show("Need Update Application", "Go download", null, () => OpenUrlIfNeedAndQuit(LauncherModule.LaunchingData.AppUrl));
        }

        protected void HandleFail(ServerFailKind kind)
        {
            Loading.Hide();

            // Only these two kinds get a confirm popup with a follow-up screen. Every other kind
            // gets a plain message.
            if (kind == ServerFailKind.EmailAlreadyInUse || kind == ServerFailKind.UserNotFound)
            {
                ShowConfirmPopupFor(kind);
                return;
            }

            ShowMessagePopupFor(kind);
        }

        protected void LoadAccountAndHandle()
        {
            ServerService.RequestAccount(AccountSuccessHandler, null, AccountFailHandler);
        }

        private void ShowConfirmPopupFor(ServerFailKind kind)
        {
            var wantLogIn = kind == ServerFailKind.EmailAlreadyInUse;
            var messageKey = kind == ServerFailKind.EmailAlreadyInUse ? "lnch.AccountAlreadyRegistered" : "lnch.AccountNotRegistered";
            // If the email is already in use, the account exists, so the popup offers log-in. If
            // the user is not found, it offers sign-up.
            var handler = wantLogIn ? (Action)this.Go<LogInScreen> : this.Go<SignUpEmailPassScreen>;
            Confirm.Show(messageKey, handler, LastInputEmail);
        }

        private void ShowMessagePopupFor(ServerFailKind kind)
        {
            var messageKey = kind switch
            {
                ServerFailKind.RequiresRecentLogin => "lnch.ReloginRequired",
                ServerFailKind.Unavailable => "cmn.NetworkError",
                ServerFailKind.WrongPassword => "lnch.TryAnotherPassword",
                ServerFailKind.InvalidEmail => "lnch.UseValidEmail",
                _ => "TryAgain"
            };

            // Only the relogin case gets a handler. It ignores the bool and passes
            // SignOutAndGoLogIn as both UpdateAccount callbacks, so success and failure end the
            // same way.
            var handler = kind == ServerFailKind.RequiresRecentLogin ? (Action<bool>)(_ =>
            {
                Loading.ShowMinimal();
                ServerService.UpdateAccount(SignOutAndGoLogIn, SignOutAndGoLogIn);
            } ) : null;

            Message.Show(messageKey, "cmn.Ok", handler);
        }

        private void SignOutAndGoLogIn()
        {
            Loading.Hide();
            ServerService.SignOut();
            this.Go<LogInScreen>();
        }

        private void AccountSuccessHandler()
        {
            Loading.Hide();

            // An account with an empty or null name counts as unfinished and goes to profile
            // editing first.
            if (string.IsNullOrEmpty(ServerService.Account.Name))
            {
                this.Go<EditInfoScreen>();
                return;
            }

            this.Go<EventsScreen>();
        }

        private void AccountFailHandler(ServerFailKind kind)
        {
            Loading.Hide();

            // A null result is handled like a nameless account. Any other failure only hides
            // loading and leaves the user on this screen.
            if (kind == ServerFailKind.ResultIsNull)
            {
                this.Go<EditInfoScreen>();
            }
        }

        private static void OpenUrlIfNeedAndQuit(string pageUrl)
        {
            if (!string.IsNullOrEmpty(pageUrl))
            {
                Application.OpenURL(pageUrl);
            }

            Application.Quit();
        }
    }
}
