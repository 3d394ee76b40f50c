using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Helpers;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.ViewModels;
using ActivityManager.Host;
using ActivityManager.Server;
using ActivityManager.UI.Views;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross;
using Xamarin.Essentials;
using Xunit;
using AttachmentModel = AnyForms.Data.Models.V3.AttachmentModel;

namespace ActivityManager.Tests
{
    public class AttachmentsTests
    {
        static AttachmentsViewModel Attachments => (AttachmentsViewModel)User.Detail.BindingContext;

        static async Task AtTheAppendices()
        {
            await User.OpenJob("Quick Fix Garage");
            await User.Menu("Appendices");
            Assert.IsType<AttachmentsView>(User.Detail);
        }

        /// <summary>
        /// The queued answer chooses the camera in the dialog that Plus opens.
        /// </summary>
        static async Task AddFromTheCamera()
        {
            User.Answer("Use Camera");
            await User.Tap("Plus");
        }

        [Fact]
        public async Task APhotoFromTheCameraIsStoredUnderTheJobListedAndUploaded()
        {
            await using var app = await AppHarness.Start();
            await AtTheAppendices();
            await AddFromTheCamera();

            var name = Attachments.DisplayedAttachmentsList.Single().FileName;
            Assert.True(File.Exists(Path.Combine(app.DataFolder, "files", "WELTETIX-Demo-Live", "5002", name)));
            var server = app.Server.Services.GetRequiredService<ServerState>();
            // The upload runs in the background, so the test waits for it.
            await User.Until(() => server.FilesOf("5002").Count == 1);
            Assert.Single(server.FilesOf("5002"));
        }

        [Fact]
        public async Task AFileOfATypeTheClientDoesNotAllowIsRefused()
        {
            await using var app = await AppHarness.Start();
            await AtTheAppendices();
            var notes = Path.Combine(app.DataFolder, "notes.txt");
            File.WriteAllText(notes, "not an allowed type");
            // Replaces the placeholder image for this one pick.
            FilePicker.NextPick = notes;
            User.Answer("Open file from Gallery");

            Assert.Contains(await User.Shown(() => User.Tap("Plus")), s => s.Contains("Please select a valid file type"));
            Assert.Empty(Attachments.DisplayedAttachmentsList);
        }

        [Fact]
        public async Task PushingAnAppendixSaysOnlyWhatTheServerTookAndWhenItIsAlreadyPushedOrTheAppIsOffline()
        {
            await using var app = await AppHarness.Start();
            await AtTheAppendices();
            var shared = Mvx.IoCProvider.Resolve<ISharedVariables>();
            var login = await shared.GetStoredLogin();
            var token = login.AccessToken;
            // A revoked token makes this push fail, so no success message may appear.
            login.AccessToken = "revoked";
            await shared.SetLoggedUser(login);
            await AddFromTheCamera();
            var name = Attachments.DisplayedAttachmentsList.Single().FileName;
            User.Answer("Push to Server");
            Assert.DoesNotContain(await User.Shown(() => User.Tap(name)), s => s.Contains("Pushed to Server"));
            // With the real token back, the same push succeeds.
            login.AccessToken = token;
            await shared.SetLoggedUser(login);
            User.Answer("Push to Server");
            Assert.Contains(await User.Shown(() => User.Tap(name)), s => s.Contains(name + ": Pushed to Server"));
            // Green marks the file as pushed; the test waits for it before pushing again.
            await User.Until(() => Attachments.DisplayedAttachmentsList.Single().CircleColor == Xamarin.Forms.Color.Green);

            User.Answer("Push to Server");
            Assert.Contains(await User.Shown(() => User.Tap(name)), s => s.Contains(name + ": Already Pushed to Server"));
            // The offline toggle is static, so it is restored even when an assertion fails.
            try
            {
                ApplicationSettings.DebugOnlineToggle = false;
                User.Answer("Push to Server");
                Assert.Contains(await User.Shown(() => User.Tap(name)), s => s.Contains("currently not online"));
            }
            finally
            {
                ApplicationSettings.DebugOnlineToggle = true;
            }
        }

        [Fact]
        public async Task DeletingAPushedAppendixRemovesItFromTheJobsList()
        {
            await using var app = await AppHarness.Start();
            await AtTheAppendices();
            await AddFromTheCamera();
            var name = Attachments.DisplayedAttachmentsList.Single().FileName;
            await User.Until(() => app.Server.Services.GetRequiredService<ServerState>().FilesOf("5002").Count == 1);

            User.Answer("Delete file");
            // Only the name and a colon are checked, not the rest of the message.
            Assert.Contains(await User.Shown(() => User.Tap(name)), s => s.Contains(name + ": "));
            Assert.Empty(Attachments.DisplayedAttachmentsList);
            // The stored list under "<job id>Attachments" must be empty as well.
            Assert.Empty(await Mvx.IoCProvider.Resolve<IFileSystemService>().RetrieveObject<System.Collections.Generic.List<AttachmentModel>>("5002Attachments"));
        }
    }
}
