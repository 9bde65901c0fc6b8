/*
 * Runs the player program as a separate dotnet process, feeds it typed command lines on standard
 * input and checks what it prints. Play points the player's kept data at a given folder through an
 * environment variable, so a second run on the same folder continues the first run's session. One
 * test joins the command arrays to sign up, enter an event, reach the game and exchange messages
 * with another attendee. The other resumes a session and answers a poll woken by an admin.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SelviVio.Player;
using Xunit;

namespace SelviVio.Tests.Player
{
    public class PlayerTests
    {
        /// <summary>The README's example session, typed into the player as a person would.</summary>
        private static readonly string[] SignUp =
        {
            "wait 1",
            "click SelectLanguageScreen._buttonNext",
            "click WelcomeScreen._buttonSignUp",
            "type SignUpEmailPassScreen._inputFieldEmail ann@example.com",
            "type SignUpEmailPassScreen._inputFieldPass secret1",
            "on SignUpEmailPassScreen._togglePolicy",
            "click SignUpEmailPassScreen._buttonNext",
            "click SignUpConfirmEmailScreen._buttonNext",
            "type SignUpUserInfoScreen._inputFieldName Ann Lee",
            "click SignUpUserInfoScreen._buttonNext",
            "click ProfilePhotoScreen._buttonNext",
        };

        /// <summary>
        /// Continues after sign-up: opens the first event, fills in the badge, picks an outfit,
        /// waits for the game scene and brings in a second attendee who says hello.
        /// </summary>
        private static readonly string[] ToTheGame =
        {
            "wait 1",
            "click EventItem#1._buttonGo",
            "wait 2",
            "type BadgeScreen._inputName Ann Lee",
            "on BadgeScreen._togglePolicy",
            "click BadgeScreen._buttonNext",
            "choose BadgeScreen._dropdownCategory 1",
            "click BadgeScreen._buttonNext",
            "wait 2",
            "click WardrobePopupSubview._buttonRight",
            "click WardrobePopupSubview._buttonNext",
            "wait 13",
            "attendee Bob",
            "attendee Bob say Hello Ann",
        };

        /// <summary>Runs the player on the lines, keeping its data in the folder; what it printed.</summary>
        private static string Play(string folder, params string[] lines)
        {
            // The player dll is expected next to the test binaries. The folder set here overrides
            // the value the child process would inherit from the module initializer.
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "SelviVio.Player.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                Environment = { [Program.KeptVariable] = folder },
            };
            using var player = Process.Start(start);
            // Standard error is read asynchronously while standard output is read to the end, so
            // neither pipe fills up and stalls the player.
            var errors = player.StandardError.ReadToEndAsync();
            player.StandardInput.Write(string.Join("\n", lines) + "\n");
            // Closing input ends the command stream, which lets the player finish; its output must
            // then end with the end-of-input marker.
            player.StandardInput.Close();
            var output = player.StandardOutput.ReadToEnd();
            player.WaitForExit();
            // Any exception line on standard error fails the run.
            Assert.DoesNotContain("[Exception]", errors.Result);
            // Carriage returns are dropped so the check holds with either line ending.
            Assert.EndsWith("[end of input]", output.Replace("\r", "").TrimEnd());
            return output;
        }

        [Fact]
        public void APersonSignsUpJoinsAnEventReachesTheGameSceneAndAnotherAttendeeTalks()
        {
            // My private reply reaches Bob, who shows it.
            var output = Play(FreshData.NewFolder(), SignUp.Concat(ToTheGame).Concat(new[]
            {
                "attendee Bob pm Hi Ann", "click NotificationItem#1._buttonNotification", "click MessagesSubview._buttonMessage",
                "type SendMessageSubview._inputMessage Hi Bob", "click SendMessageSubview._buttonSend",
            }).ToArray());

            Assert.Contains("[screen] SelectLanguageScreen", output);
            Assert.Contains("[screen] ProfilePhotoScreen", output);
            Assert.Contains("EventItem#1: _textName: \"Spring Expo\"", output);
            Assert.Contains("[screen] BadgeScreen", output);
            Assert.Contains("[popup] WardrobePopupSubview", output);
            // Later checks look only at output after the last "wait 13", so screens printed
            // earlier cannot satisfy them.
            var game = output.Substring(output.LastIndexOf("> wait 13", StringComparison.Ordinal));
            Assert.Contains("[screen] GameplayScreen", game);
            Assert.Contains("[world] me at", game);
            // The search starts at the line that only adds the attendee. The line break keeps it
            // from matching the later say line.
            Assert.Contains("near: 1 attendees", output.Substring(output.LastIndexOf("> attendee Bob\n", StringComparison.Ordinal)));
            Assert.Contains("_textName: \"Bob\", _textChannel: \"Global\", _textMessage: \"Hello Ann\"", output.Substring(output.LastIndexOf("> attendee Bob say", StringComparison.Ordinal)));
            // The private reply typed into the message view must be printed as received by the
            // other attendee.
            Assert.Contains("[Bob receives] a private message from Ann Lee: Hi Bob", output);
        }

        /// <summary>The README's second example: a second start resumes ann's session, and on the private event she wakes a poll and answers it.</summary>
        [Fact]
        public void ASecondStartResumesTheSessionAndTheAdminWakesAPollThatSheAnswers()
        {
            var folder = FreshData.NewFolder();
            // The first run only signs up, leaving its session in the shared folder.
            Play(folder, SignUp);

            // With the same folder, the second run skips sign-up entirely, so no welcome screen is
            // expected. After the key press it wakes the third activity and picks the second
            // picture answer.
            var output = Play(folder,
                "wait 1", "click SelectLanguageScreen._buttonNext", "wait 1", "on EventsScreen._toggleEvents", "click EventItem#1._buttonGo", "wait 2",
                "on BadgeScreen._togglePolicy", "click BadgeScreen._buttonNext", "choose BadgeScreen._dropdownCategory 1", "click BadgeScreen._buttonNext", "wait 2",
                "click WardrobePopupSubview._buttonNext", "wait 13",
                "key O", "click ActivitiesAdminSubview#1._buttonToActivateSubview", "click ActivityItem#3._buttonWakeUp", "click PictureAnswerItem#2._button");
            Assert.DoesNotContain("WelcomeScreen", output);
            Assert.Contains("_textName: \"Partners Meetup\"", output);
            // Each check looks only at output after its own click, tying the popup and the result
            // to the command that caused them.
            Assert.Contains("[popup] PicturesPollPopupSubview", output.Substring(output.LastIndexOf("> click ActivityItem#3", StringComparison.Ordinal)));
            Assert.Contains("_textResult: \"Bold\"", output.Substring(output.LastIndexOf("> click PictureAnswerItem#2", StringComparison.Ordinal)));
        }
    }
}
