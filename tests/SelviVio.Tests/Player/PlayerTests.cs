using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SelviVio.Tests.Player
{
    public class PlayerTests
    {
        /// <summary>The README's example session, typed into the player as a person would.</summary>
        private static readonly string[] Session =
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
        };

        [Fact]
        public void APersonSignsUpJoinsAnEventAndReachesTheGameScene()
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "SelviVio.Player.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var player = Process.Start(start);
            var errors = player.StandardError.ReadToEndAsync();
            player.StandardInput.Write(string.Join("\n", Session) + "\n");
            player.StandardInput.Close();
            var output = player.StandardOutput.ReadToEnd();
            player.WaitForExit();

            Assert.DoesNotContain("[Exception]", errors.Result);
            Assert.Contains("[screen] SelectLanguageScreen", output);
            Assert.Contains("[screen] ProfilePhotoScreen", output);
            Assert.Contains("EventItem#1: _textName: \"Spring Expo\"", output);
            Assert.Contains("[screen] BadgeScreen", output);
            Assert.Contains("[popup] WardrobePopupSubview", output);
            Assert.EndsWith("[screen] AdminScreen\n[end of input]", output.Replace("\r", "").TrimEnd());
            Assert.Contains("[screen] GameplayScreen", output.Substring(output.LastIndexOf("> wait 13", StringComparison.Ordinal)));
        }
    }
}
