/*
 * Drives the detail screen for a single conversation. The selected conversation's messages sit in
 * a DynamicData source cache keyed by message Id, which feeds a date-sorted read-only MessageList
 * for the view. Text goes out through the XMPP utility when the conversation has a Jid and through
 * the SIP utility when it does not. Attachments go through SendImageAsync: XMPP hands the file to
 * SendFileAsync, while SIP uploads it encrypted and sends a JSON envelope. Remote files are
 * downloaded into a Downloads folder and decrypted with keys from EncryptionKeyStore so they can
 * be opened, saved, played or given thumbnails. Event aggregator subscriptions feed in new
 * messages, chat states, transfer status and upload progress. OnNavigatedTo loads a conversation,
 * rewrites legacy message fields and refills the cache.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Prism.Events;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.IO;
using Avalonia.Platform.Storage;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Threading;
using System.Net.Http;
using System.Threading.Tasks;
using welvorix.avalonia.Services;
using DynamicData;
using DynamicData.Binding;

namespace welvorix.avalonia
{
    /// <summary>
    /// Every bindable property setter goes through SetProperty or RaisePropertyChanged so views
    /// update. Computed properties such as HasPendingImage or IsXmppConversation have no backing
    /// field, so the setters of the values they read raise them explicitly.
    /// </summary>
    public class MessageDetailViewModel : ViewModelBase
    {
        // ---- Static debug log that goes to Console (likely visible in logcat) ----
        static void LogDebug(string msg) 
        {
            // All diagnostics go to standard output behind a fixed prefix so they can be filtered.
            // Some methods write to Console directly with their own prefixes instead.
            System.Console.WriteLine($"[MsgDetail] {msg}");
        }

        // ---- XMPP room: ensure we've actually joined the MUC before we try to
        // withdraw a message or send a reaction. Without this, the MUC notices
        // we are a "visitor" and refuses moderated/affiliation-gated actions. ----
        private readonly IRegistrationControl? _registrationControl;

        /// <summary>
        /// The nickname is the part of the profile JID before '@': "user1@host" gives "user1", and
        /// a JID without '@' gives "user". The method does nothing when no enabled profile matches
        /// the room's profile id, when the JID is empty, or when the occupant map already holds
        /// that nickname. Any exception is logged and swallowed so that OnNavigatedTo, its only
        /// caller, carries on loading the conversation.
        /// </summary>
        void EnsureJoinedToRoom(MessageSummary roomSummary)
        {
            try
            {
                // When XmppProfiles is null the null-conditional yields null, so the early return
                // below covers both a missing list and a missing profile.
                var profile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.Id == roomSummary.XmppProfileId && p.AccountEnabled);
                if (profile == null || string.IsNullOrEmpty(profile.Jid)) return;
                string nickname = profile.Jid.Contains('@') ? profile.Jid.Substring(0, profile.Jid.IndexOf('@')) : "user";
                // The constructor always assigns _registrationControl, so the null-forgiving
                // operator relies on that injection.
                var occupants = _registrationControl!.GetRoomOccupants(roomSummary.Jid);
                if (occupants != null && occupants.ContainsKey(nickname))
                {
                    LogDebug($"EnsureJoinedToRoom: already occupant of {roomSummary.Jid}");
                    return;
                }
                LogDebug($"EnsureJoinedToRoom: joining {roomSummary.Jid} as {nickname}");
                _registrationControl!.XmppJoinRoom(roomSummary.XmppProfileId, roomSummary.Jid, nickname);
            }
            catch (Exception ex)
            {
                LogDebug($"EnsureJoinedToRoom error: {ex.Message}");
            }
        }

        /// <summary>
        /// Each command property is assigned exactly once in the constructor. The private setters
        /// keep views from replacing them.
        /// </summary>
        public DelegateCommand NewMessageCommand { get; private set; }
        public DelegateCommand<MessageSummary> SelectedItemChangedCommand { get; private set; }
        public DelegateCommand NavigateBackToMasterCommand { get; private set; }
        public DelegateCommand<string> SendMessageTextChangedCommand { get; private set; }
        /// <summary>
        /// For plain text the command parameter becomes the message body. For an attachment,
        /// SendMessage takes the caption from PendingMessageText instead.
        /// </summary>
        public DelegateCommand<string> SendCommand { get; private set; }
        public DelegateCommand<MessageSummary> DeleteMessageCommand { get; private set; }
        public DelegateCommand<string> SendTextGotFocusCommand { get; private set; }
        public DelegateCommand<string> SendKeyDownEnterCommand { get; private set; }
        public DelegateCommand<string> EnterButtonPressedCommand { get; private set; }
        public DelegateCommand<MessageSummary> VoiceCallCommand { get; private set; }
        public DelegateCommand<MessageSummary> VideoCallCommand { get; private set; }
        public DelegateCommand<MessageSummary> EditContactCommand { get; private set; }
        public DelegateCommand AttachImageCommand { get; private set; }
        public DelegateCommand CancelImageCommand { get; private set; }
        public DelegateCommand<string> InsertEmojiCommand { get; private set; }
        public DelegateCommand<string> ViewFullImageCommand { get; private set; }
        public DelegateCommand CloseFullImageCommand { get; private set; }
        /// <summary>
        /// ReactToMessageCommand works in a pair with SetReactingMessageCommand. The picker first
        /// records the target message, then the chosen emoji is sent against that target.
        /// </summary>
        public DelegateCommand<string> ReactToMessageCommand { get; private set; }
        public DelegateCommand<TextMessage> SetReactingMessageCommand { get; private set; }
        public DelegateCommand RoomDetailCommand { get; private set; }
        public DelegateCommand<string> OpenFileCommand { get; private set; }
        public DelegateCommand SaveImageCommand { get; private set; }
        public DelegateCommand<string> PlayVideoCommand { get; private set; }
        public DelegateCommand CloseVideoCommand { get; private set; }
        /// <summary>
        /// The command cancels whichever CancellationTokenSource the current upload stored in
        /// _uploadCts. With no upload running the field is null and nothing happens.
        /// </summary>
        public DelegateCommand CancelUploadCommand { get; private set; }
        public DelegateCommand<TextMessage> AcceptImageCommand { get; private set; }
        public DelegateCommand<TextMessage> RejectImageCommand { get; private set; }

        /// <summary>
        /// HandleXmppChatState sets this to "&lt;conversation name&gt; is typing..." while the peer
        /// is composing and to an empty string otherwise. OnNavigatedTo clears it.
        /// </summary>
        private string _typingIndicatorText = "";
        public string TypingIndicatorText
        {
            get => _typingIndicatorText;
            set => SetProperty(ref _typingIndicatorText, value);
        }

        /// <summary>
        /// The timer is one-shot and restarted on every text change. When it fires it sends Paused.
        /// _isSendingComposing makes sure Composing goes out only once per burst of typing.
        /// </summary>
        private Timer? _typingTimer;
        private bool _isSendingComposing;

        // Tracks which message the emoji picker was opened for
        private TextMessage? _reactingToMessage;

        /// <summary>
        /// HandleXmppChatState sets this to true only for the Composing state of the open
        /// conversation. Every navigation to the view resets it.
        /// </summary>
        private bool _isRemoteTyping;
        public bool IsRemoteTyping
        {
            get => _isRemoteTyping;
            set => SetProperty(ref _isRemoteTyping, value);
        }

        public PersonModel Contact {
            get { return _contact;}
            set { SetProperty(ref _contact , value); }
        }

        /// <summary>Enables the Send button when there is something to send</summary>
        public bool SendEnabled
        {
            // SendMessageTextChanged, AttachImage, CancelImage, DeleteMessage and the failure path
            // of SendImageAsync all write this flag. Each applies its own rule, so the flag
            // reflects whichever of them ran last.
            get { return _sendEnabled; }
            set { SetProperty(ref _sendEnabled, value); }
        }

        /// <summary>Hide message detail - shows "no selection" screen</summary>
        public bool ShowMessageDetail {
            get { return _showMessageDetail; }
            set { SetProperty(ref _showMessageDetail, value); }
        }
    
        private bool _showMessageDetail;
        private bool _sendEnabled;
        private Config? _config;
        private Profile? _activeProfile;
        private PersonModel? _contact;
        private MessageSummary? _selectedMessage;

        /// <summary>
        /// IsXmppConversation is computed from SelectedMessage.Jid, so it is raised by hand on
        /// every assignment.
        /// </summary>
        public MessageSummary? SelectedMessage
        {
            get { return _selectedMessage; }
            set
            {
                SetProperty(ref _selectedMessage, value);
                RaisePropertyChanged(nameof(IsXmppConversation));
            }
        }

        // True when the selected conversation is an XMPP chat (Jid set),
        // as opposed to a SIP call summary. Used to render reaction bubbles.
        public bool IsXmppConversation => !string.IsNullOrEmpty(SelectedMessage?.Jid);

        /// <summary>
        /// Holds the composer text. It is cleared after each send and restored by SendImageAsync
        /// when an attachment send fails, so the caption is kept for a retry.
        /// </summary>
        private string _pendingMessageText = "";
        public string PendingMessageText
        {
            get => _pendingMessageText;
            set => SetProperty(ref _pendingMessageText, value);
        }

        /// <summary>
        /// Reading this before a Config is assigned returns a fresh default instance that is not
        /// stored, so the next read returns a different object.
        /// </summary>
        public Config Config
        {
            get { return _config ?? new Config(); }
            set { SetProperty(ref _config, value); }
        }

        public Profile ActiveProfile
        {
            get { return _activeProfile ?? new Profile(); }
            set { SetProperty(ref _activeProfile, value); }
        }

        /// <summary>
        /// Assigned from the first preferences entry in the constructor. EnterButtonPressed reads
        /// its EnterSendMessage flag on every Enter press.
        /// </summary>
        public Preferences UserPreferences
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by the Bind call in the constructor. The collection follows _sourceCache, sorted
        /// ascending by Date.
        /// </summary>
        private ReadOnlyObservableCollection<TextMessage> _messagelist;

        public ReadOnlyObservableCollection<TextMessage> MessageList => _messagelist;
        /// <summary>
        /// The constructor replaces this with the settings service's MessageSummaries.
        /// DeleteMessage reads its Count and first element after a removal to choose what to show
        /// next.
        /// </summary>
        public ObservableCollection<MessageSummary> Messages { get; set; } = new ObservableCollection<MessageSummary>();
        private IEventAggregator _ea;

        /// <summary>
        /// Keyed by TextMessage.Id, so adding a message whose Id is already present replaces that
        /// entry. This is why Id 0 messages are given unique negative ids, and why thumbnail
        /// updates remove and re-add the same object so bound bubbles refresh.
        /// </summary>
        private DynamicData.SourceCache<TextMessage, int> _sourceCache = new DynamicData.SourceCache<TextMessage, int>(x => x.Id);

        // --- Inline Image Attachment ---
        private bool _isUploadingImage;
        /// <summary>
        /// True for the whole run of SendImageAsync, whichever path it takes. It is separate from
        /// IsFileUploading, which drives the progress bar.
        /// </summary>
        public bool IsUploadingImage
        {
            get => _isUploadingImage;
            set => SetProperty(ref _isUploadingImage, value);
        }

        // Indicates which image the user has picked but doesn't send yet.
        public string? PendingImagePath
        {
            // Despite the name, this holds any attached file path, not only images. AttachImage
            // sets it, while SendMessage, CancelImage and a failed send clear or restore it.
            get => _pendingImagePath;
            set
            {
                // Each property raised below is computed from this path and has no change
                // notification of its own.
                SetProperty(ref _pendingImagePath, value);
                RaisePropertyChanged(nameof(HasPendingImage));
                RaisePropertyChanged(nameof(PendingFileName));
                RaisePropertyChanged(nameof(PendingIsImage));
                RaisePropertyChanged(nameof(PendingIsFile));
                RaisePropertyChanged(nameof(PendingIsVideo));
            }
        }

        /// <summary>
        /// True for any non-empty path, including a file without an extension. In that case all
        /// three type flags are false.
        /// </summary>
        public bool HasPendingImage => !string.IsNullOrEmpty(PendingImagePath);

        /// <summary>
        /// Shows only the last path segment, so "/data/pics/a.png" displays as "a.png".
        /// </summary>
        public string? PendingFileName => PendingImagePath != null
            ? Path.GetFileName(PendingImagePath)
            : null;

        /// <summary>
        /// Matches the lower-cased extension against VideoExtensions, so "clip.MOV" gives ".mov"
        /// and is treated as a video.
        /// </summary>
        public bool PendingIsVideo
        {
            get
            {
                if (string.IsNullOrEmpty(PendingImagePath)) return false;
                var ext = Path.GetExtension(PendingImagePath)?.ToLowerInvariant();
                return !string.IsNullOrEmpty(ext) && VideoExtensions.Contains(ext);
            }
        }

        /// <summary>
        /// The same lookup as PendingIsVideo but against ImageExtensions, so "photo.JPEG" counts as
        /// an image.
        /// </summary>
        public bool PendingIsImage
        {
            get
            {
                if (string.IsNullOrEmpty(PendingImagePath)) return false;
                var ext = Path.GetExtension(PendingImagePath)?.ToLowerInvariant();
                return !string.IsNullOrEmpty(ext) && ImageExtensions.Contains(ext);
            }
        }

        /// <summary>
        /// True only for a file with an extension that is in neither list. For example "notes.pdf"
        /// is a file, while "clip.mp4" and a name with no extension are not.
        /// </summary>
        public bool PendingIsFile
        {
            get
            {
                if (string.IsNullOrEmpty(PendingImagePath)) return false;
                var ext = Path.GetExtension(PendingImagePath)?.ToLowerInvariant();
                return !string.IsNullOrEmpty(ext)
                    && !ImageExtensions.Contains(ext)
                    && !VideoExtensions.Contains(ext);
            }
        }

        // --- Full-size Image Viewer ---
        private string? _fullImageUrl;
        /// <summary>
        /// A non-empty value opens the full-size viewer bound to HasFullImage. SaveImage downloads
        /// whatever URL is held here.
        /// </summary>
        public string? FullImageUrl
        {
            get => _fullImageUrl;
            set
            {
                SetProperty(ref _fullImageUrl, value);
                RaisePropertyChanged(nameof(HasFullImage));
            }
        }
        public bool HasFullImage => !string.IsNullOrEmpty(FullImageUrl);

        // Known extensions for type detection
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".webp", ".bmp", ".tiff" };
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".avi", ".mkv", ".webm", ".3gp" };
        /// <summary>
        /// The counter is static and starts at -1. Interlocked.Decrement hands out -2, -3 and so
        /// on, so locally created status entries keep distinct keys across every instance of this
        /// view model.
        /// </summary>
        private static int _statusMessageIdCounter = -1;
        /// <summary>
        /// Passed as the content type to the SIP SendMessage together with the JSON envelope built
        /// by FormatFileTransferJson.
        /// </summary>
        private static readonly string FileTransferContentType = "application/x-welvorix-filetransfer+json";

        // --- File Download Feedback (status bar) ---
        private bool _isDownloadingFile;
        public bool IsDownloadingFile
        {
            get => _isDownloadingFile;
            set => SetProperty(ref _isDownloadingFile, value);
        }


        // --- Platform callbacks ---
        /// <summary>Platform-specific file/video opener.</summary>
        public static Action<string>? PlatformOpenFile { get; set; }
        /// <summary>Platform-specific video thumbnail generator. Returns local path to thumbnail JPEG, or null.</summary>
        public static Func<string, string?>? GenerateVideoThumbnail { get; set; }

        // --- File Download Feedback ---

        private string _downloadFilename = string.Empty;
        public string DownloadFilename
        {
            get => _downloadFilename;
            set => SetProperty(ref _downloadFilename, value);
        }

        // --- Shared HTTP client for file downloads ---
        private static readonly HttpClient _fileHttpClient = new();

        /// <summary>
        /// The lookup ignores case, so "Video/MP4" gives ".mp4". An unknown type gives an empty
        /// string, and OpenFile then keeps the name taken from the URL.
        /// </summary>
        static string GetExtensionFromMimeType(string mimeType)
        {
            return mimeType.ToLowerInvariant() switch
            {
                "video/mp4" => ".mp4",
                "video/quicktime" => ".mov",
                "video/x-msvideo" => ".avi",
                "video/x-matroska" => ".mkv",
                "video/webm" => ".webm",
                "video/3gpp" => ".3gp",
                "audio/mpeg" => ".mp3",
                "audio/wav" => ".wav",
                "audio/x-wav" => ".wav",
                "application/pdf" => ".pdf",
                "image/jpeg" => ".jpg",
                "image/png" => ".png",
                "image/gif" => ".gif",
                "image/webp" => ".webp",
                _ => ""
            };
        }

        /// <summary>
        /// Path.GetFileName drops any directory parts, so "a/b/pic.jpg" becomes "pic.jpg". Empty,
        /// "." and ".." are rejected. The resolved path must then start with the folder's full path
        /// plus a separator; the separator keeps "/x/Downloads2" from matching "/x/Downloads/".
        /// Failure throws IOException. The return value is Path.Combine(folder, name), not the
        /// resolved full path.
        /// </summary>
        private static string CombineInFolder(string folder, string fileName)
        {
            var name = Path.GetFileName(fileName);
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
                throw new IOException("Invalid file name");
            var baseFull = Path.TrimEndingDirectorySeparator(Path.GetFullPath(folder)) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(baseFull, name));
            if (!full.StartsWith(baseFull, StringComparison.Ordinal))
                throw new IOException("Invalid file name");
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// Runs as async void from a command, so every exception is caught here and ends with the
        /// status bar hidden. The flow is: derive the name, fix its extension from the key store's
        /// content type, download and decrypt unless a file of that name is cached, show
        /// "Downloaded" for 1.5 seconds, then open the file.
        /// </summary>
        private async void OpenFile(string fileUrl)
        {
            if (string.IsNullOrEmpty(fileUrl)) return;
            try
            {
                // Keys are registered by SendImageAsync after an upload and by OnNavigatedTo from
                // persisted message data.
                bool isEncrypted = EncryptionKeyStore.TryGet(fileUrl, out var encInfo) && encInfo != null;
                var fileName = ImageUrlDetector.GetFileNameFromUrl(fileUrl);

                // If encrypted and we have the original content type, override the misleading .enc extension
                if (isEncrypted == true && !string.IsNullOrEmpty(encInfo!.ContentType))
                {
                    string correctExt = GetExtensionFromMimeType(encInfo.ContentType);
                    if (!string.IsNullOrEmpty(correctExt))
                    {
                        string baseName = Path.GetFileNameWithoutExtension(fileName);
                        fileName = baseName + correctExt;
                    }
                }

                DownloadFilename = "Downloading " + fileName + "...";
                IsDownloadingFile = true;

                // Task.Run keeps the HTTP download and the disk write off the UI thread. The
                // status properties are set outside it.
                var localPath = await Task.Run(async () =>
                {
                    LogDebug($"OpenFile: downloading {fileName} from {fileUrl} (encrypted={isEncrypted})");
                    string cacheDir;
                    // Android and iOS use a Downloads folder under the app's local data. Other
                    // platforms use Downloads under the user profile.
                    if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                        cacheDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Downloads");
                    else
                        cacheDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + Path.DirectorySeparatorChar + "Downloads";
                    Directory.CreateDirectory(cacheDir);
                    var path = CombineInFolder(cacheDir, fileName);
                    // The cache is checked by file name only, so any existing file with the same
                    // name is reused and nothing is downloaded.
                    if (!File.Exists(path))
                    {
                        using var response = await _fileHttpClient.GetAsync(fileUrl);
                        // A non-success status throws here. The outer catch logs it and hides the
                        // status bar without writing a file.
                        response.EnsureSuccessStatusCode();
                        var bytes = await response.Content.ReadAsByteArrayAsync();
                        // Decrypt AES-256-GCM before saving — open viewer gets plaintext
                        if (isEncrypted)
                        {
                            var dec = FileEncryptionService.Decrypt(bytes, encInfo!.HexKey);
                            // When Decrypt returns null, the downloaded bytes are written
                            // unchanged.
                            if (dec != null) { LogDebug($"OpenFile: decrypted {bytes.Length} -> {dec.Length} bytes"); bytes = dec; }
                            else LogDebug("OpenFile: decryption failed, saving raw bytes");
                        }
                        await File.WriteAllBytesAsync(path, bytes);
                        LogDebug($"OpenFile: saved to {path} ({bytes.Length} bytes)");
                    }
                    else LogDebug($"OpenFile: already cached at {path}");
                    return path;
                });

                DownloadFilename = "Downloaded " + fileName;
                // The delay keeps the "Downloaded" text on screen before the status bar hides.
                await Task.Delay(1500);
                IsDownloadingFile = false;

                // Launch platform file viewer
                if (PlatformOpenFile != null)
                {
                    PlatformOpenFile(localPath);
                }
                else if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    Process.Start(new ProcessStartInfo { FileName = localPath, UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                LogDebug($"OpenFile: EXCEPTION {ex.Message}");
                IsDownloadingFile = false;
            }
        }

        /// <summary>
        /// Builds {"attachments":[{content-url, content-type, content-size, filename, and
        /// optionally thumbnail-url and encryption}],"body":text}. A null bodyText becomes "". The
        /// encryption object appears only when the upload has a key, and a missing plaintext hash
        /// is sent as "".
        /// </summary>
        private string FormatFileTransferJson(FileUploadResult upload, string? bodyText = null)
        {
            var attachment = new Dictionary<string, object?>
            {
                ["content-url"] = upload.GetUrl,
                ["content-type"] = upload.ContentType,
                ["content-size"] = upload.FileSize,
                ["filename"] = upload.FileName
            };

            // The thumbnail URL is sent for images only; video thumbnails are
            // generated locally on each device.
            if (!string.IsNullOrEmpty(upload.ThumbUrl) &&
                !upload.ContentType.StartsWith("video/", StringComparison.OrdinalIgnoreCase))
            {
                attachment["thumbnail-url"] = upload.ThumbUrl;
            }

            if (!string.IsNullOrEmpty(upload.EncryptionKey))
            {
                attachment["encryption"] = new Dictionary<string, string>
                {
                    ["algorithm"] = "aes-256-gcm",
                    ["key"] = upload.EncryptionKey,
                    ["plaintext-hash"] = upload.PlaintextHash ?? ""
                };
            }

            var envelope = new Dictionary<string, object?>();
            envelope["attachments"] = new Dictionary<string, object?>[] { attachment };
            envelope["body"] = bodyText ?? string.Empty;

            return System.Text.Json.JsonSerializer.Serialize(envelope);
        }

        /// <summary>
        /// The Jid decides the path. XMPP hands the file to SendFileAsync. SIP uploads it
        /// encrypted, registers the key, sends the JSON envelope and, for video, attaches a local
        /// thumbnail to the sender's bubble. Every failure is collected into failReason instead of
        /// thrown. Afterwards the progress UI is reset, and on failure an error event is published
        /// and the attachment restored.
        /// </summary>
        private async Task SendImageAsync(string imagePath, string? bodyText = null)
        {
            if (SelectedMessage == null) { Console.WriteLine("[SendImage] SelectedMessage is NULL"); return; }
            IsUploadingImage = true;
            bool success = false;
            string failReason = "";

            try
            {
                // Captured once so the whole send targets the conversation that was open when it
                // began, even if SelectedMessage changes during the awaits. It is also the
                // variable passed by ref to SendMessage.
                var msg = SelectedMessage;
                var fileOk = File.Exists(imagePath);
                var fileSize = fileOk ? new FileInfo(imagePath).Length : 0L;
                Console.WriteLine($"[SendImage] IsXmpp={msg.IsXmpp}, file={Path.GetFileName(imagePath)}, exists={fileOk}, size={fileSize}");

                if (!fileOk)
                {
                    failReason = $"File not found at: {imagePath}";
                }
                else if (!string.IsNullOrEmpty(msg.Jid))
                {
                    Console.WriteLine($"[SendImage] XMPP path: profileId={msg.XmppProfileId}, jid={msg.Jid}");
                    // Stored so that CancelUploadCommand can cancel it. The finally block clears
                    // the field only if it still holds this source, so a newer upload's source is
                    // left alone.
                    var cts = _uploadCts = new CancellationTokenSource();
                    try
                    {
                        await _xmppMsgUtility!.SendFileAsync(msg.XmppProfileId, msg.Jid, imagePath, msg,
                            bodyText, cts.Token);
                        Console.WriteLine("[SendImage] XMPP upload completed OK");
                        success = true;
                    }
                    catch (System.OperationCanceledException) { failReason = "XMPP upload timed out (30s)"; }
                    catch (Exception ex) { failReason = $"XMPP upload failed: {ex.Message}"; Console.WriteLine($"[SendImage] XMPP error: {ex}"); }
                    finally
                    {
                        cts.Dispose(); if (_uploadCts == cts) _uploadCts = null;
                        IsFileUploading = false;
                    }
                }
                else
                {
                    Console.WriteLine($"[SendImage] SIP path: sender={ActiveProfile?.Username}, size={fileSize}");
                    var senderUsername = ActiveProfile?.Username ?? "";
                    var fileName = Path.GetFileName(imagePath);
                    // The progress properties are set on the UI thread because the view binds to
                    // them.
                    await Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        UploadFilename = fileName;
                        UploadProgress = 0.05;
                        IsFileUploading = true;
                    });
                    // 3-minute timeout for the whole upload
                    var cts = _uploadCts = new CancellationTokenSource(TimeSpan.FromMinutes(3));

                    FileUploadResult? uploadResult = null;
                    try
                    {
                        await Dispatcher.UIThread.InvokeAsync(() => UploadProgress = 0.15);
                        // Progress is 0.05 at start and 0.15 before the upload. Reported fractions
                        // then map to 0.3 + p * 0.6, so p = 0.5 shows 0.6 and p = 1 shows 0.9. It
                        // is 0.95 once the upload returns.
                        uploadResult = await _fileUploadService.UploadEncryptedImageAsync(imagePath, senderUsername,
                            new Progress<double>(p =>
                                Dispatcher.UIThread.Post(() =>
                                    UploadProgress = 0.3 + p * 0.6)), cts.Token);
                    }
                    catch (OperationCanceledException) { failReason = $"Upload timed out (3 min)"; }
                    catch (Exception ex) { failReason = $"Upload error: {ex.Message}"; Console.WriteLine($"[SendImage] Upload exception: {ex}"); }
                    finally { cts.Dispose(); if (_uploadCts == cts) _uploadCts = null; }
                    // A null result with no exception still counts as a failure, with a generic
                    // reason.
                    if (uploadResult == null)
                    {
                        if (string.IsNullOrEmpty(failReason))
                            failReason = "Upload returned null — server rejected the file";
                    }
                    else
                    {
                        await Dispatcher.UIThread.InvokeAsync(() => UploadProgress = 0.95);
                        Console.WriteLine($"[SendImage] Upload OK: url={uploadResult.GetUrl}");
                        // Register key for memory-only decryption on remote receiver
                        if (!string.IsNullOrEmpty(uploadResult.EncryptionKey))
                            EncryptionKeyStore.Register(uploadResult.GetUrl,
                                uploadResult.EncryptionKey,
                                uploadResult.PlaintextHash,
                                uploadResult.ContentType);
                        var json = FormatFileTransferJson(uploadResult, bodyText);
                        // The message is sent as JSON with the file-transfer content type, so
                        // receivers see the attachment envelope rather than plain text.
                        _msgUtility.SendMessage(json, ref msg, FileTransferContentType);
                        Console.WriteLine("[SendImage] SIP message sent OK");

                        // If it's a video, try to generate a thumbnail locally
                        // so the sender's bubble also shows the preview.
                        if (uploadResult.ContentType.StartsWith("video/", StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                // A thumbnail already cached for the URL is tried first. Otherwise
                                // the platform generator runs on the local source file that was
                                // just uploaded.
                                var thumbnailPath =
                                    MessageDetailViewModel.GetLocalVideoThumbnail(imagePath) ??
                                    MessageDetailViewModel.GenerateVideoThumbnail?.Invoke(imagePath);
                                if (!string.IsNullOrEmpty(thumbnailPath))
                                {
                                    // Inject thumbnail-url into the latest message in MessageList
                                    await Dispatcher.UIThread.InvokeAsync(() =>
                                    {
                                        // Picks the last outgoing message whose FileUrl equals the
                                        // uploaded URL. Removing and re-adding that message makes
                                        // the sorted list replace its bubble so the new
                                        // ThumbnailUrl shows.
                                        var list = _sourceCache.Items.ToList();
                                        var lastMsg = list.LastOrDefault(m =>
                                            !m.Incoming && m.FileUrl == uploadResult.GetUrl);
                                        if (lastMsg != null)
                                        {
                                            lastMsg.ThumbnailUrl = thumbnailPath;
                                            _sourceCache.Remove(lastMsg);
                                            _sourceCache.AddOrUpdate(lastMsg);
                                        }
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"[SendImage] Thumbnail gen error: {ex.Message}");
                            }
                        }

                        success = true;
                    }
                }
            }
            catch (Exception outerEx)
            {
                failReason = $"{outerEx.GetType().Name}: {outerEx.Message}";
                Console.WriteLine($"[SendImage] Outer exception: {outerEx}");
            }

            // This runs after both paths and after any outer exception, so the uploading flag
            // never stays set.
            IsUploadingImage = false;
            // Reset upload progress regardless of success/failure/exception
            await Dispatcher.UIThread.InvokeAsync(() => { IsFileUploading = false; UploadProgress = 0; UploadFilename = string.Empty; });

            if (!success)
            {
                Console.WriteLine($"[SendImage] FAILED: {failReason}");
                _ea.GetEvent<ShowBasicErrorMessageEvent>().Publish($"Send failed: {failReason}");
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // Restore the pending attachment so the user can retry
                    if (File.Exists(imagePath))
                    {
                        PendingImagePath = imagePath;
                        if (!string.IsNullOrEmpty(bodyText))
                            PendingMessageText = bodyText;
                        SendEnabled = true;
                    }
                });
            }
        }

        /// <summary>Full-size image viewer — show when image tapped</summary>
        private void ViewFullImage(string imageUrl)
        {
            // An empty URL leaves the viewer as it was.
            if (!string.IsNullOrEmpty(imageUrl))
                FullImageUrl = imageUrl;
        }

        private void CloseFullImage()
        {
            FullImageUrl = null;
        }

        // --- Inline Video Player ---
        private bool _isVideoPlaying;
        /// <summary>
        /// Set by PlayVideo after the file is local, and cleared by CloseVideo together with
        /// VideoLocalPath.
        /// </summary>
        public bool IsVideoPlaying
        {
            get => _isVideoPlaying;
            set => SetProperty(ref _isVideoPlaying, value);
        }

        private string? _videoLocalPath;
        public string? VideoLocalPath
        {
            get => _videoLocalPath;
            set => SetProperty(ref _videoLocalPath, value);
        }

        /// <summary>
        /// An http or https URL is downloaded into the cache when no file of that name exists,
        /// decrypted when the key store holds a key, and copied to a real media extension if it
        /// ends in ".enc". Any other value is used as a local path as given. After that a thumbnail
        /// is generated for the matching bubble and the player properties are set. Async void, so
        /// errors are caught here.
        /// </summary>
        private async void PlayVideo(string videoUrl)
        {
            LogDebug($"PlayVideo: url={videoUrl}");
            if (string.IsNullOrEmpty(videoUrl)) return;

            try
            {
                string localPath = videoUrl;
                // The prefix check ignores case, so it covers both http and https.
                if (videoUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    var fileName = ImageUrlDetector.GetFileNameFromUrl(videoUrl);
                    // A URL with no usable file name is cached as "video.mp4".
                    if (string.IsNullOrEmpty(fileName)) fileName = "video.mp4";
                    DownloadFilename = "Loading " + fileName + "...";
                    IsDownloadingFile = true;

                    string cacheDir;
                    if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                        cacheDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Downloads");
                    else
                        cacheDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
                    Directory.CreateDirectory(cacheDir);
                    localPath = CombineInFolder(cacheDir, fileName);
                    if (!File.Exists(localPath))
                    {
                        using var response = await _fileHttpClient.GetAsync(videoUrl);
                        response.EnsureSuccessStatusCode();
                        var bytes = await response.Content.ReadAsByteArrayAsync();
                        // Decrypt if this is an encrypted file
                        if (welvorix.avalonia.Services.EncryptionKeyStore.TryGet(videoUrl, out var encInfo) && encInfo != null)
                        {
                            LogDebug("PlayVideo: decrypting with key");
                            bytes = FileEncryptionService.Decrypt(bytes, encInfo.HexKey);
                        }
                        await File.WriteAllBytesAsync(localPath, bytes);
                    }
                    // Unlike OpenFile, the status bar is hidden right after the download with no
                    // delay.
                    IsDownloadingFile = false;

                    // Detect actual format from magic bytes, copy to correct extension
                    if (localPath.EndsWith(".enc", StringComparison.OrdinalIgnoreCase) && File.Exists(localPath))
                    {
                        var ext = DetectMediaExtension(localPath);
                        if (!string.IsNullOrEmpty(ext))
                        {
                            var newPath = Path.ChangeExtension(localPath, ext);
                            if (!File.Exists(newPath))
                                File.Copy(localPath, newPath);
                            localPath = newPath;
                        }
                    }
                }

                LogDebug($"PlayVideo: playing local={localPath}");

                // Generate thumbnail if needed
                if (GenerateVideoThumbnail != null)
                {
                    try
                    {
                        var thumb = GenerateVideoThumbnail(localPath);
                        if (!string.IsNullOrEmpty(thumb))
                        {
                            LogDebug($"PlayVideo: thumbnail generated={thumb}");
                            // Only the first message whose FileUrl matches is updated, because of
                            // the break. Editing a snapshot list keeps the loop off the live
                            // collection while the cache changes.
                            foreach (var item in _sourceCache.Items.ToList())
                            {
                                if (item.FileUrl == videoUrl)
                                {
                                    item.ThumbnailUrl = thumb;
                                    _sourceCache.Edit(updater => {
                                        updater.RemoveKey(item.Id);
                                        updater.AddOrUpdate(item);
                                    });
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex) { LogDebug($"PlayVideo: thumbnail error: {ex.Message}"); }
                }

                VideoLocalPath = localPath;
                IsVideoPlaying = true;
            }
            catch (Exception ex)
            {
                LogDebug($"PlayVideo error: {ex.Message}");
                IsDownloadingFile = false;
            }
        }

        /// <summary>
        /// Reads the first 12 bytes and compares fixed signatures at offset 0, or at offset 4 for
        /// the first one, each mapped to an extension. Files shorter than 12 bytes, unmatched
        /// headers and any IO error all give ".mp4". Every return is a non-empty literal, so the
        /// callers' empty checks always pass.
        /// </summary>
        private static string DetectMediaExtension(string filePath)
        {
            try
            {
                using var fs = File.OpenRead(filePath);
                var header = new byte[12];
                if (fs.Read(header, 0, 12) < 12) return ".mp4";
                if (header[4] == 0x66 && header[5] == 0x74 && header[6] == 0x79 && header[7] == 0x70) return ".mp4";
                if (header[0] == 0x1A && header[1] == 0x45 && header[2] == 0xDF && header[3] == 0xA3) return ".webm";
                if (header[0] == 0x52 && header[1] == 0x49 && header[2] == 0x46 && header[3] == 0x46) return ".avi";
                if (header[0] == 0x89 && header[1] == 0x50 && header[2] == 0x4E && header[3] == 0x47) return ".png";
                if (header[0] == 0xFF && header[1] == 0xD8) return ".jpg";
                if (header[0] == 0x25 && header[1] == 0x50 && header[2] == 0x44 && header[3] == 0x46) return ".pdf";
                return ".mp4";
            }
            catch { return ".mp4"; }
        }

        /// <summary>
        /// Processes the messages one at a time, each in its own try, so one failing download does
        /// not stop the rest. For each video it uses the cached file or its ".mp4" sibling, or
        /// downloads and decrypts it. It then renames ".enc" content by header, generates a
        /// thumbnail and refreshes the bubble. OnNavigatedTo calls it only when
        /// GenerateVideoThumbnail is set.
        /// </summary>
        private async Task GenerateVideoThumbnailsAsync(List<TextMessage> videoMsgs)
        {
            foreach (var msg in videoMsgs)
            {
                try
                {
                    var videoUrl = msg.FileUrl;
                    if (string.IsNullOrEmpty(videoUrl)) continue;

                    var fileName = ImageUrlDetector.GetFileNameFromUrl(videoUrl);
                    if (string.IsNullOrEmpty(fileName)) continue;

                    string cacheDir;
                    if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                        cacheDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Downloads");
                    else
                        cacheDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
                    Directory.CreateDirectory(cacheDir);
                    var localPath = CombineInFolder(cacheDir, fileName);

                    if (!File.Exists(localPath))
                    {
                        // Check for already-decrypted version
                        var decPath = Path.ChangeExtension(localPath, ".mp4");
                        if (File.Exists(decPath))
                        {
                            localPath = decPath;
                        }
                        else
                        {
                            // Need to download the video for thumbnail generation
                            LogDebug($"GenerateVideoThumbnailsAsync: downloading {fileName}");
                            using var response = await _fileHttpClient.GetAsync(videoUrl);
                            // A failed download skips this message silently and moves on to the
                            // next one.
                            if (!response.IsSuccessStatusCode) continue;
                            var bytes = await response.Content.ReadAsByteArrayAsync();
                            if (welvorix.avalonia.Services.EncryptionKeyStore.TryGet(videoUrl, out var encInfo) && encInfo != null)
                                bytes = FileEncryptionService.Decrypt(bytes, encInfo.HexKey);
                            await File.WriteAllBytesAsync(localPath, bytes);
                        }
                    }

                    // Detect correct media extension from magic bytes
                    if (localPath.EndsWith(".enc", StringComparison.OrdinalIgnoreCase) && File.Exists(localPath))
                    {
                        var ext = DetectMediaExtension(localPath);
                        if (!string.IsNullOrEmpty(ext))
                        {
                            var newPath = Path.ChangeExtension(localPath, ext);
                            if (!File.Exists(newPath))
                                File.Copy(localPath, newPath);
                            localPath = newPath;
                        }
                    }

                    // The null-forgiving operator relies on the caller having checked
                    // GenerateVideoThumbnail.
                    var thumbPath = GenerateVideoThumbnail!(localPath);
                    if (!string.IsNullOrEmpty(thumbPath))
                    {
                        LogDebug($"GenerateVideoThumbnailsAsync: thumbnail={thumbPath} for msg.Id={msg.Id}");
                        msg.ThumbnailUrl = thumbPath;
                        // Also update MimeType if it was empty (set for video)
                        if (string.IsNullOrEmpty(msg.ImageMimeType))
                            msg.ImageMimeType = "video/mp4";

                        // Refresh the bubble to show the thumbnail
                        await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            _sourceCache.Edit(updater => {
                                updater.RemoveKey(msg.Id);
                                updater.AddOrUpdate(msg);
                            });
                        });
                    }
                }
                catch (Exception ex)
                {
                    LogDebug($"GenerateVideoThumbnailsAsync: error for {msg.FileUrl}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Never downloads and never creates the cache folder. It looks for the video under its
        /// cache name or the ".mp4" sibling, and returns "&lt;video path&gt;_thumb.jpg" when that
        /// file exists, for example ".../clip.mp4_thumb.jpg". Failing that it asks the generator.
        /// It returns null for a missing video, a missing generator, an empty result or any
        /// exception.
        /// </summary>
        public static string? GetLocalVideoThumbnail(string videoUrl)
        {
            try
            {
                var fileName = ImageUrlDetector.GetFileNameFromUrl(videoUrl);
                if (string.IsNullOrEmpty(fileName)) return null;

                string cacheDir;
                if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                    cacheDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Downloads");
                else
                    cacheDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

                var videoPath = CombineInFolder(cacheDir, fileName);
                if (!File.Exists(videoPath))
                {
                    var decPath = Path.ChangeExtension(videoPath, ".mp4");
                    if (File.Exists(decPath)) videoPath = decPath;
                    else return null;
                }

                var thumbPath = videoPath + "_thumb.jpg";
                if (File.Exists(thumbPath)) return thumbPath;

                // Thumb doesn't exist on disk — generate it now
                if (GenerateVideoThumbnail != null)
                {
                    var generated = GenerateVideoThumbnail(videoPath);
                    if (!string.IsNullOrEmpty(generated))
                    {
                        LogDebug($"GetLocalVideoThumbnail: generated {generated}");
                        return generated;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                LogDebug($"GetLocalVideoThumbnail error: {ex.Message}");
                return null;
            }
        }

        private void CloseVideo()
        {
            // Closing the player leaves the downloaded file in the cache for later plays.
            IsVideoPlaying = false;
            VideoLocalPath = null;
        }


        /// <summary>
        /// Works like OpenFile but on the image in the full-size viewer. It does not correct the
        /// extension or open the file, and it keeps the "Saved" text up for two seconds. A
        /// decryption that returns null writes the downloaded bytes unchanged.
        /// </summary>
        private async void SaveImage()
        {
            var imageUrl = FullImageUrl;
            if (string.IsNullOrEmpty(imageUrl)) return;

            try
            {
                var fileName = ImageUrlDetector.GetFileNameFromUrl(imageUrl);
                DownloadFilename = $"Downloading {fileName}...";
                IsDownloadingFile = true;

                await System.Threading.Tasks.Task.Run(async () =>
                {
                    LogDebug($"SaveImage: downloading {fileName} from {imageUrl}");

                    // Save to Downloads folder
                    string downloadsDir;
                    if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS())
                        downloadsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Downloads");
                    else
                        downloadsDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + Path.DirectorySeparatorChar + "Downloads";
                    Directory.CreateDirectory(downloadsDir);
                    var localPath = CombineInFolder(downloadsDir, fileName);

                    if (!File.Exists(localPath))
                    {
                        using var response = await _fileHttpClient.GetAsync(imageUrl);
                        response.EnsureSuccessStatusCode();
                        var bytes = await response.Content.ReadAsByteArrayAsync();
                        if (EncryptionKeyStore.TryGet(imageUrl, out var encInfo) && encInfo != null)
                        {
                            var dec = FileEncryptionService.Decrypt(bytes, encInfo.HexKey);
                            if (dec != null) bytes = dec;
                        }
                        await File.WriteAllBytesAsync(localPath, bytes);
                        LogDebug($"SaveImage: downloaded to {localPath} ({bytes.Length} bytes)");
                    }
                    else
                    {
                        LogDebug($"SaveImage: already cached at {localPath}");
                    }
                });

                DownloadFilename = "Saved to Downloads: " + fileName;
                await System.Threading.Tasks.Task.Delay(2000);
                IsDownloadingFile = false;
            }
            catch (Exception ex)
            {
                LogDebug($"SaveImage: EXCEPTION {ex.Message}");
                IsDownloadingFile = false;
            }
        }

        /// <summary>
        /// Stores the services, subscribes to the converters' image-loaded events, creates the
        /// commands, loads configuration, preferences and profile from settings, subscribes to
        /// events, and wires the source cache to MessageList.
        /// </summary>
        public MessageDetailViewModel(ISettingsService settingsService,
            IContactsService contactsService,
            IEventAggregator ea,
            IMakeCall makecall,
            ILookupContact lookupContact,
            IMessageUtility msgUtility,
            IXmppMessageUtility xmppMsgUtility,
            IStringResource stringResource,
            IRegionManager regionManager,
            IFileUploadService fileUploadService,
            IFilePickerService filePickerService,
            IRegistrationControl registrationControl)
        {
            LogDebug("MessageDetailViewModel CONSTRUCTOR called");
            _settingsService = settingsService;
            _contactsService = contactsService;
            _msgUtility = msgUtility;
            _xmppMsgUtility = xmppMsgUtility;
            _makeCall = makecall;
            _lookupContact = lookupContact;
            _regionManager = regionManager;
            _fileUploadService = fileUploadService;
            _filePickerService = filePickerService;
            _registrationControl = registrationControl;
            _ea = ea;

            // Re-render bubbles when any image decrypts and caches asynchronously
            Action<string> imageLoadHandler = _ =>
            {
                // Affects cached download on click
                if (_ == FullImageUrl)
                    RaisePropertyChanged(nameof(FullImageUrl));
                // Affects pending preview before sending
                if (_ == PendingImagePath)
                    RaisePropertyChanged(nameof(PendingImagePath));
                // Update all bubbles using this URL
                foreach (var msg in _sourceCache.Items.ToList())
                {
                    if (msg.ThumbnailUrl == _ || msg.ImageUrl == _ || msg.FileUrl == _)
                        _sourceCache.AddOrUpdate(msg);
                }
            };
            UrlToBitmapConverter.ImageLoaded += imageLoadHandler;
            VideoThumbnailConverter.ImageLoaded += imageLoadHandler;

            NewMessageCommand = new DelegateCommand(AddNewMessage);
            SelectedItemChangedCommand = new DelegateCommand<MessageSummary>(MessageSelected);
            SendCommand = new DelegateCommand<string>(SendMessage);
            SendKeyDownEnterCommand = new DelegateCommand<string>(SendKeyDownEnter);
            DeleteMessageCommand = new DelegateCommand<MessageSummary>(DeleteMessage);
            VoiceCallCommand = new DelegateCommand<MessageSummary>(VoiceCall);
            VideoCallCommand = new DelegateCommand<MessageSummary>(VideoCall);
            EditContactCommand = new DelegateCommand<MessageSummary>(EditContact);
            SendTextGotFocusCommand = new DelegateCommand<string>(SendTextGotFocus);
            NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
            SendMessageTextChangedCommand = new DelegateCommand<string>(SendMessageTextChanged);
            EnterButtonPressedCommand = new DelegateCommand<string>(EnterButtonPressed);
            AttachImageCommand = new DelegateCommand(AttachImage);
            CancelImageCommand = new DelegateCommand(CancelImage);
            InsertEmojiCommand = new DelegateCommand<string>(InsertEmoji);
            ViewFullImageCommand = new DelegateCommand<string>(ViewFullImage);
            CloseFullImageCommand = new DelegateCommand(CloseFullImage);
            ReactToMessageCommand = new DelegateCommand<string>(ReactToMessage);
            SetReactingMessageCommand = new DelegateCommand<TextMessage>(SetReactingMessage);
            OpenFileCommand = new DelegateCommand<string>(OpenFile);
            SaveImageCommand = new DelegateCommand(SaveImage);
            PlayVideoCommand = new DelegateCommand<string>(PlayVideo);
            CloseVideoCommand = new DelegateCommand(CloseVideo);

            // The null-forgiving FirstOrDefault calls assume at least one Config and one
            // Preferences entry exist.
            Messages = settingsService.MessageSummaries;
            Config = settingsService.Config.FirstOrDefault()!;
            UserPreferences = settingsService.UserPreferences.FirstOrDefault()!;
            ActiveProfile = settingsService.ActiveProfile()!;
            // When the resource lookup returns null, the literal "Messaging" is used.
            Title = stringResource.GetString("Messaging") ?? "Messaging";

            // Register common event handlers for the msgdetailviewmodel
            _ea.GetEvent<EnterSendMessage>().Subscribe(EnterButtonPressed, ThreadOption.UIThread);
            _ea.GetEvent<SetSelectedMessageEvent>().Subscribe(SetSelectedMessage, ThreadOption.UIThread);
            _ea.GetEvent<RefreshMessagesEvent>().Subscribe(OnRefreshMessages, ThreadOption.UIThread);

            // The third argument keeps a strong reference in Prism, so incoming and outgoing
            // messages keep arriving even when nothing else holds this view model.
            _ea.GetEvent<IncomingMessageReceived>().Subscribe(ReceivedIncomingMessage, ThreadOption.UIThread, true);
            _ea.GetEvent<OutgoingMessageReceived>().Subscribe(ReceivedOutgoingMessage, ThreadOption.UIThread, true);
            _ea.GetEvent<XmppChatStateChangedEvent>().Subscribe(HandleXmppChatState, ThreadOption.UIThread);

            _ea.GetEvent<FileTransferStatusEvent>().Subscribe(HandleFileTransferStatus, ThreadOption.UIThread);
            _ea.GetEvent<FileUploadProgressEvent>().Subscribe(HandleUploadProgress, ThreadOption.UIThread);
            CancelUploadCommand = new DelegateCommand(() =>
            {
                _uploadCts?.Cancel();
            });
            AcceptImageCommand = new DelegateCommand<TextMessage>(AcceptImage);
            RejectImageCommand = new DelegateCommand<TextMessage>(RejectImage);
            RoomDetailCommand = new DelegateCommand(ShowRoomDetail);

            // A placeholder summary keeps SelectedMessage non-null from the start. Its Id is 0,
            // which OnRefreshMessages skips.
            SelectedMessage = new MessageSummary();

            // The pipeline sorts cache contents by Date and binds them into _messagelist.
            // Subscribe starts it, so later cache changes reach the view.
            _sourceCache.Connect()
            .Sort(SortExpressionComparer<TextMessage>.Ascending(x => x.Date))
            .Bind(out _messagelist)
            .Subscribe();

            // Initial load: bind any existing messages
            _sourceCache.Clear();
            _sourceCache.AddOrUpdate(SelectedMessage.MessageList!);
        }

        /// <summary>
        /// A message arriving with Id 0 gets a fresh negative id first. Without it, every unsaved
        /// message would share key 0 and replace the previous one in the cache.
        /// </summary>
        private void ReceivedIncomingMessage(TextMessage m)
        {
            LogDebug($"ReceivedIncomingMessage: Id={m.Id}, Text='{m.Text}', RemoteUser={m.RemoteUser}, SelectedJid={SelectedMessage?.Jid}");
            if (m.Id == 0)
                m.Id = System.Threading.Interlocked.Decrement(ref _statusMessageIdCounter);
            _sourceCache.AddOrUpdate(m);
            LogDebug($"ReceivedIncomingMessage: SourceCache count={_sourceCache.Count}");
            _ea.GetEvent<NavigateMessageDetail>().Publish();
        }

        /// <summary>
        /// The message goes in under its existing Id, so a repeat delivery of the same Id updates
        /// the bubble in place.
        /// </summary>
        private void ReceivedOutgoingMessage(TextMessage m)
        {
            LogDebug($"ReceivedOutgoingMessage: Id={m.Id}, ImageUrl={m.ImageUrl}, ThumbUrl={m.ThumbnailUrl}, FileUrl={m.FileUrl}, FileName={m.FileName}, Text='{m.Text}'");
            _sourceCache.AddOrUpdate(m);
            LogDebug($"ReceivedOutgoingMessage: SourceCache count={_sourceCache.Count}");
            _ea.GetEvent<NavigateMessageDetail>().Publish();
        }

        /// <summary>
        /// Only statuses for the open conversation are shown, and only the three transfer outcomes
        /// produce text. For example, Declined with Filename "a.pdf" shows "File transfer declined:
        /// a.pdf". The entry is local to the cache and gets a negative id.
        /// </summary>
        private void HandleFileTransferStatus(FileTransferStatusInfo info)
        {
            if (SelectedMessage == null || SelectedMessage.Jid != info.Jid) return;
            var statusText = info.Status switch
            {
                MessageType.FileTransferAccepted => "File transfer accepted: " + info.Filename,
                MessageType.FileTransferDeclined => "File transfer declined: " + info.Filename,
                MessageType.FileTransferFailed => "File transfer failed: " + info.Filename,
                _ => string.Empty
            };
            if (string.IsNullOrEmpty(statusText)) return;

            var statusMsg = new TextMessage
            {
                Id = System.Threading.Interlocked.Decrement(ref _statusMessageIdCounter),
                Text = statusText,
                Date = DateTime.Now,
                Incoming = true,
                Type = info.Status,
            };
            _sourceCache.AddOrUpdate(statusMsg);
        }

        /// <summary>
        /// Progress is the fraction of bytes sent, so 250000 of 1000000 shows 0.25. A TotalBytes of
        /// 0 shows 0 instead of dividing by zero. Completion or cancellation resets all three
        /// upload properties.
        /// </summary>
        private void HandleUploadProgress(FileUploadProgressInfo info)
        {
            if (SelectedMessage == null || SelectedMessage.Jid != info.Jid) return;
            if (info.IsComplete || info.IsCancelled)
            {
                IsFileUploading = false;
                UploadProgress = 0;
                UploadFilename = string.Empty;
                return;
            }
            IsFileUploading = true;
            UploadFilename = info.Filename;
            UploadProgress = info.TotalBytes > 0 ? (double)info.BytesSent / info.TotalBytes : 0;
        }

        /// <summary>
        /// Turns a pending incoming transfer into an image bubble and saves the summary so the
        /// change persists.
        /// </summary>
        private void AcceptImage(TextMessage msg)
        {
            if (msg is null) return;
            msg.Type = MessageType.Image;
            _sourceCache.AddOrUpdate(msg);
            if (SelectedMessage != null)
                _settingsService.UpdateMessageSummary(SelectedMessage);
        }

        /// <summary>
        /// The file name comes from the URL path, which excludes the query: ".../up/photo.jpg?x=1"
        /// gives "photo.jpg". An unparsable URL leaves "file". The message is then changed into a
        /// declined notice and saved, and XMPP peers receive a "[file-declined:&lt;name&gt;]" text.
        /// </summary>
        private void RejectImage(TextMessage msg)
        {
            if (msg is null) return;
            // Extract the filename while image URL is still set (for the XMPP signal)
            var filename = "file";
            if (!string.IsNullOrEmpty(msg.ImageUrl))
            {
                try { filename = System.IO.Path.GetFileName(new Uri(msg.ImageUrl).AbsolutePath); } catch { }
            }
            msg.Type = MessageType.FileTransferDeclined;
            msg.Text = "File transfer declined";
            msg.ImageUrl = null;
            msg.ThumbnailUrl = null;
            _sourceCache.AddOrUpdate(msg);
            if (SelectedMessage != null)
            {
                _settingsService.UpdateMessageSummary(SelectedMessage);
                if (!string.IsNullOrEmpty(SelectedMessage.Jid))
                    _registrationControl!.XmppSendMessage(
                        SelectedMessage.XmppProfileId,
                        SelectedMessage.Jid,
                        $"[file-declined:{filename}]");
            }
        }

        private void ShowRoomDetail()
        {
            // Only group chats have a room detail view. Desktop platforms navigate to the tablet
            // variant with the room's Jid, profile id and source.
            if (SelectedMessage == null || !SelectedMessage.IsGroupChat)
                return;

            var p = new NavigationParameters { { "roomJid", SelectedMessage.Jid! }, { "profileId", SelectedMessage.XmppProfileId }, { "source", "chat" } };
            string viewTarget = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux() ? "RoomDetailTablet" : "RoomDetail";
            _regionManager.RequestNavigate("MasterDetailView", viewTarget, p);
        }

        void HandleXmppChatState(XmppChatStateInfo info)
        {
            // Only show typing if we're in this XMPP conversation
            if (SelectedMessage?.IsXmpp != true) return;
            // Strips the resource so "room@host/nick" compares as "room@host". The comparison
            // ignores case.
            var bareJid = info.FromJid.Contains('/') ? info.FromJid.Substring(0, info.FromJid.IndexOf('/')) : info.FromJid;
            if (!string.Equals(bareJid, SelectedMessage.Jid, StringComparison.OrdinalIgnoreCase)) return;
            IsRemoteTyping = info.State == XmppChatState.Composing;
            TypingIndicatorText = IsRemoteTyping ? SelectedMessage.Name + " is typing..." : "";
        }

        /// <summary>
        /// Sends when there is non-whitespace text or an attachment. Unlike EnterButtonPressed, it
        /// neither checks the Enter preference nor needs text.
        /// </summary>
        private void SendKeyDownEnter(string message)
        {
            LogDebug($"SendKeyDownEnter: msg='{message}', PendingText='{PendingMessageText}', PendingImage='{PendingImagePath}'");
            if (!string.IsNullOrWhiteSpace(PendingMessageText) || !string.IsNullOrEmpty(PendingImagePath))
                SendMessage(message);
            else
                LogDebug("SendKeyDownEnter: SKIPPED - no text and no image");
        }

        /// <summary>
        /// Only switches the selection. The cache is not reloaded here.
        /// </summary>
        private void SetSelectedMessage(MessageSummary message)
        {
            SelectedMessage = message;
        }

        /// <summary>
        /// Reloads the open conversation from the settings service by Id and refills the cache, so
        /// changes stored elsewhere show up. Nothing happens when there is no selection, for the
        /// placeholder summary with Id 0, or when the summary is no longer stored.
        /// </summary>
        private void OnRefreshMessages()
        {
            if (SelectedMessage == null || SelectedMessage.Id == 0) return;
            var current = _settingsService.MessageSummaries?.FirstOrDefault(s => s.Id == SelectedMessage.Id);
            if (current != null)
            {
                SelectedMessage = current;
                _sourceCache.Clear();
                _sourceCache.AddOrUpdate(current.MessageList!);
            }
        }

        private void EditContact(MessageSummary message)
        {
            var number = message.MessageNumbersList.First().Number;
            var matches = _lookupContact.MatchPhoneNumber(number, "")?.ToList();

            if (matches != null && matches.Count == 1)
            {
                var contact = matches.First();
            }
        }

        /// <summary>
        /// Dials the first number of the conversation. An empty number list makes First throw,
        /// which is caught, so no call starts.
        /// </summary>
        private void VoiceCall(MessageSummary ms)
        {
            try
            {
                var dialledNumber = ms.MessageNumbersList.First().Number;
                var name = ms.MessageNumbersList.First().Name;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makeCall.DialNumber(dialledNumber, name, Guid.Empty, dialledNumber);
                    Task.Run(async () => { await Task.Delay(500); dialledNumber = ""; });
                }
            }
            catch (Exception)
            {
                // No further action needed
            }
        }

        /// <summary>
        /// Same flow as VoiceCall, with two extra flag arguments passed to DialNumber.
        /// </summary>
        private void VideoCall(MessageSummary ms)
        {
            try
            {
                var name = ms.MessageNumbersList.First().Name;
                var dialledNumber = ms.MessageNumbersList.First().Number;
                if (dialledNumber != null && dialledNumber.Length > 0)
                {
                    _makeCall.DialNumber(dialledNumber, name, Guid.Empty, dialledNumber, false, true);
                    Task.Run(async () => { await Task.Delay(500); dialledNumber = ""; });
                }
            }
            catch (Exception)
            {
                // No further action needed
            }
        }

        /// <summary>
        /// Also called through the EnterSendMessage event. It sends only when the user preference
        /// is on and there is non-whitespace text, so an attachment with no caption is not sent
        /// this way.
        /// </summary>
        public void EnterButtonPressed(string message)
        {
            if (UserPreferences.EnterSendMessage && !string.IsNullOrWhiteSpace(PendingMessageText))
            {
                SendMessage(message);
            }
        }

        /// <summary>
        /// After removing the summary, the first remaining conversation becomes selected. With none
        /// left, the detail pane is hidden and Send disabled. Either way the view goes back to the
        /// master and a refresh event is published.
        /// </summary>
        public void DeleteMessage(MessageSummary summary)
        {
            _settingsService.RemoveMessageSummary(summary);

            // Navigate to appropriate screen depending on further conversations
            if (Messages.Count != 0)
            {
                ShowMessageDetail = true;
                SelectedMessage = Messages.First();
                SendEnabled = true;
            }
            else
            {
                ShowMessageDetail = false;
                SendEnabled = false;
            }
            NavigateBackToMaster();
            _ea.GetEvent<RefreshMessagesEvent>().Publish();
        }

        /// <summary>
        /// Navigates only the first time, while the detail pane is hidden. Later selections just
        /// swap SelectedMessage. Desktop uses the tablet region and view, other platforms the
        /// master-detail region.
        /// </summary>
        public void MessageSelected(MessageSummary summary)
        {
            SelectedMessage = summary;

            if (!ShowMessageDetail)
            {
                ShowMessageDetail = true;
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    _regionManager.RequestNavigate("MessageDetailView", "MessageDetailTablet");
                else
                    _regionManager.RequestNavigate("MasterDetailView", "MessageDetail");
            }
        }

        /// <summary>
        /// Exceptions from navigation are written to the console as a stack trace and are not
        /// rethrown.
        /// </summary>
        public void AddNewMessage()
        {
            try
            {
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                    _regionManager.RequestNavigate("MessageDetailView", "NewMessageTablet");
                else
                    _regionManager.RequestNavigate("MasterDetailView", "NewMessage");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private string _title = string.Empty;        
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private void SaveEdits()
        {
        }

        private void DeleteContact()
        {
        }
        
        private void SendTextGotFocus(string message)
        {
        }

        /// <summary>
        /// Send is enabled when there is text or an attachment and the conversation has at least
        /// one number. A null SelectedMessage makes the comparison false. For XMPP, the first
        /// keystroke sends Composing. Each keystroke restarts a 3000 ms timer, and after three
        /// seconds without input it sends Paused on a thread-pool thread and clears the flag, so
        /// the next keystroke sends Composing again.
        /// </summary>
        private void SendMessageTextChanged(string contact)
        {
            var isTextPresent = !string.IsNullOrEmpty(PendingMessageText);
            var isImagePresent = !string.IsNullOrEmpty(PendingImagePath);
            var isRecipientPresent = SelectedMessage?.MessageNumbersList.Count() > 0;
            SendEnabled = (isTextPresent || isImagePresent) && isRecipientPresent;

            // XMPP typing notification
            if (SelectedMessage?.IsXmpp == true && isTextPresent)
            {
                if (!_isSendingComposing)
                {
                    _registrationControl!.XmppSendChatState(SelectedMessage.XmppProfileId, SelectedMessage.Jid!, XmppChatState.Composing);
                    _isSendingComposing = true;
                }
                _typingTimer?.Dispose();
                _typingTimer = new Timer(_ =>
                {
                    _registrationControl!.XmppSendChatState(SelectedMessage.XmppProfileId, SelectedMessage.Jid!, XmppChatState.Paused);
                    _isSendingComposing = false;
                }, null, 3000, Timeout.Infinite);
            }
        }

        /// <summary>
        /// An attachment takes priority. Its path and caption are cleared before the send begins so
        /// the composer resets at once, and SendImageAsync restores them on failure. That branch
        /// returns before the chat-state reset below. Text goes to group or direct XMPP when there
        /// is a Jid, and to SIP otherwise.
        /// </summary>
        private void SendMessage(string message)
        {
            Console.WriteLine($"[SendMessage] ENTERED: SelectedMessage={SelectedMessage?.Name}, PendingImagePath={PendingImagePath}, IsXmpp={SelectedMessage?.IsXmpp}, message='{message}'");
            if (SelectedMessage != null)
            {
                if (!string.IsNullOrEmpty(PendingImagePath))
                {
                    var imagePath = PendingImagePath!;
                    var bodyText = PendingMessageText?.Trim();
                    PendingImagePath = null;
                    PendingMessageText = "";
                    // The task is discarded because SendImageAsync reports its own failures
                    // through an error event.
                    _ = SendImageAsync(imagePath!, bodyText);
                    return;
                }
                // Summary found, send message
                var ms = SelectedMessage;
                var isXmppMessage = !string.IsNullOrEmpty(ms.Jid);
                if (isXmppMessage && ms.IsGroupChat)
                    _xmppMsgUtility.SendGroupMessage(message, ref ms);
                else if (isXmppMessage)
                    _xmppMsgUtility.SendMessage(message, ref ms);
                else
                    _msgUtility.SendMessage(message, ref ms);
            }
            // Stop typing notification
            if (!string.IsNullOrEmpty(SelectedMessage?.Jid))
            {
                // Stopping the timer keeps a pending Paused from following the Active state sent
                // here.
                _typingTimer?.Dispose();
                _isSendingComposing = false;
                _registrationControl!.XmppSendChatState(SelectedMessage.XmppProfileId, SelectedMessage.Jid!, XmppChatState.Active);
            }
            PendingMessageText = "";
        }

        private void InsertEmoji(string emoji)
        {
            // The emoji is always appended at the end of the text.
            if (!string.IsNullOrEmpty(emoji))
                PendingMessageText += emoji;
        }

        private void SetReactingMessage(TextMessage message)
        {
            // The target stays set until ReactToMessage uses it. The diagnostic line below goes to
            // a file in the temp folder, and write failures are ignored.
            _reactingToMessage = message;
            try
            {
                var logPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log");
                System.IO.File.AppendAllText(logPath, $"{DateTime.Now:HH:mm:ss.fff} SetReactingMessage Id={message?.Id} StanzaId={message?.StanzaId} Incoming={message?.Incoming}\n");
            }
            catch { }
        }

        /// <summary>
        /// Needs a target, an open conversation and an emoji. When all three are present the target
        /// is cleared afterwards, whether or not a reaction was sent. Reactions are sent only for
        /// conversations with a Jid.
        /// </summary>
        private void ReactToMessage(string emoji)
        {
            try
            {
                var logPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log");
                System.IO.File.AppendAllText(logPath, $"{DateTime.Now:HH:mm:ss.fff} ReactToMessage emoji={emoji} _reacting={(_reactingToMessage != null ? $"Id={_reactingToMessage.Id} StanzaId={_reactingToMessage.StanzaId}" : "NULL")} SelectedMessage={(SelectedMessage != null ? $"Id={SelectedMessage.Id} Jid={SelectedMessage.Jid} IsXmpp={SelectedMessage.IsXmpp}" : "NULL")}\n");
            }
            catch { }
            if (_reactingToMessage == null || SelectedMessage == null || string.IsNullOrEmpty(emoji))
                return;

            // XMPP conversations only — SIP reactions not supported
            if (!string.IsNullOrEmpty(SelectedMessage.Jid))
            {
                try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log"), $"{DateTime.Now:HH:mm:ss.fff} → Calling SendReaction\n"); } catch { }
                _xmppMsgUtility.SendReaction(_reactingToMessage, SelectedMessage, emoji);
            }
            else
            {
                try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log"), $"{DateTime.Now:HH:mm:ss.fff} ✗ Skipped: Jid empty\n"); } catch { }
            }

            _reactingToMessage = null;
        }

        /// <summary>
        /// While the picker is open, the progress bar shows "Preparing...". The finally block
        /// resets it even if the picker throws. A result is accepted only when the trimmed path
        /// exists. Send is then enabled without the recipient check that SendMessageTextChanged
        /// applies.
        /// </summary>
        private async void AttachImage()
        {
            try
            {
                LogDebug("AttachImage: opening file picker");

                var allExtensions = new List<string> {
                    ".jpg", ".jpeg", ".png", ".gif", ".webp",
                    ".pdf", ".txt", ".doc", ".docx", ".xls", ".xlsx",
                    ".csv", ".zip", ".rar", ".7z", ".ppt", ".pptx",
                    ".rtf", ".mp3", ".mp4", ".wav", ".avi", ".mov"
                };

                // Show preparing/progress bar while the picker is open
                UploadFilename = "Preparing...";
                IsFileUploading = true;
                UploadProgress = 0;

                string? result;
                try
                {
                    // The extension list limits what the picker offers. It is separate from
                    // ImageExtensions and VideoExtensions, which only classify the chosen file.
                    result = await _filePickerService.PickFileAsync("Select File", allExtensions);
                }
                finally
                {
                    IsFileUploading = false;
                    UploadFilename = string.Empty;
                    UploadProgress = 0;
                }

                LogDebug($"AttachImage: result='{result}'");
                if (!string.IsNullOrEmpty(result))
                {
                    var trimmed = result.Trim();
                    if (!string.IsNullOrEmpty(trimmed) && File.Exists(trimmed))
                    {
                        PendingImagePath = trimmed;
                        SendEnabled = true;
                        LogDebug($"AttachImage: PendingImagePath set to '{trimmed}'");
                    }
                }
            }
            catch (Exception ex)
            {
                LogDebug($"AttachImage: EXCEPTION {ex.Message}");
                IsFileUploading = false;
            }
        }

        /// <summary>
        /// Send stays enabled only if non-whitespace text remains.
        /// </summary>
        private void CancelImage()
        {
            PendingImagePath = null;
            SendEnabled = !string.IsNullOrWhiteSpace(PendingMessageText);
        }

        public override void OnNavigatedFrom(Prism.Navigation.Regions.NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// With a "summary" parameter, this method rewrites legacy messages, registers stored keys,
        /// marks videos and prefills thumbnails, links each message to its summary, and refills the
        /// cache. For XMPP it also joins group rooms and asks for server history. On every call it
        /// records FromRecents, resets typing state and publishes NavigateMessageDetail.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("summary"))
            {
                SelectedMessage = navigationContext.Parameters.GetValue<MessageSummary>("summary");

                // Backfill ImageUrl/ThumbnailUrl for old messages that store URL as plain text
                // Items are modified in place
                foreach (var msg in SelectedMessage.MessageList!)
                {
                    LogDebug($"OnNavigatedTo pre-backfill: Id={msg.Id}, FileUrl={msg.FileUrl}, ImageUrl={msg.ImageUrl}, Text='{msg.Text?.Substring(0, Math.Min(50, msg.Text?.Length ?? 0))}'");
                    // Only messages with neither FileUrl nor ImageUrl and some text are rewritten.
                    // An image URL fills ImageUrl, preferring a local cached path, while a video
                    // or file URL fills FileUrl and FileName. The rest of the text becomes the
                    // caption.
                    if (msg.FileUrl == null && msg.ImageUrl == null && !string.IsNullOrEmpty(msg.Text))
                    {
                        if (ImageUrlDetector.IsImageUrl(msg.Text!))
                        {
                            var urlOnly = ImageUrlDetector.ExtractUrl(msg.Text!);
                            var localPath = ImageUrlDetector.GetLocalPath(urlOnly);
                            msg.ImageUrl = localPath ?? urlOnly;
                            msg.ThumbnailUrl = localPath ?? ImageUrlDetector.GetThumbnailUrl(msg.ImageUrl);
                            msg.Text = ImageUrlDetector.ExtractCaption(msg.Text!) ?? string.Empty;
                        }
                        else if (ImageUrlDetector.IsVideoUrl(msg.Text!) || ImageUrlDetector.IsFileUrl(msg.Text!))
                        {
                            var urlOnly = ImageUrlDetector.ExtractUrl(msg.Text!);
                            LogDebug($"OnNavigatedTo backfill SETTING FileUrl: Id={msg.Id}, urlOnly={urlOnly}");
                            msg.FileUrl = urlOnly;
                            msg.FileName = ImageUrlDetector.GetFileNameFromUrl(urlOnly);
                            // Pre-populate from local disk if already downloaded
                            if (ImageUrlDetector.IsVideoUrl(msg.Text!))
                                msg.ThumbnailUrl = GetLocalVideoThumbnail(urlOnly);
                            msg.Text = ImageUrlDetector.ExtractCaption(msg.Text!) ?? string.Empty;
                        }
                    }
                    LogDebug($"OnNavigatedTo post-backfill: Id={msg.Id}, FileUrl={msg.FileUrl}, FileName={msg.FileName}");
                    // Register persisted encryption keys from MessageData
                    if (!string.IsNullOrEmpty(msg.EncryptionKey))
                    {
                        // The key is registered under ImageUrl when set and FileUrl otherwise, the
                        // same URL the download methods look up later.
                        var url = msg.ImageUrl ?? msg.FileUrl;
                        if (!string.IsNullOrEmpty(url))
                        {
                            Services.EncryptionKeyStore.Register(
                                url, msg.EncryptionKey, msg.PlaintextHash, msg.ImageMimeType);
                        }
                    }
                }

                foreach (var msg in SelectedMessage.MessageList)
                {
                    if (!string.IsNullOrEmpty(msg.FileUrl))
                    {
                        LogDebug($"OnNavigatedTo file msg: Id={msg.Id}, FileUrl={msg.FileUrl}, MimeType={msg.ImageMimeType}, ThumbUrl={msg.ThumbnailUrl}, FileName={msg.FileName}");

                        // Clear any stale .enc ThumbnailUrl from previous builds
                        if (!string.IsNullOrEmpty(msg.ThumbnailUrl) && msg.ThumbnailUrl.EndsWith(".enc", StringComparison.OrdinalIgnoreCase))
                        {
                            LogDebug($"OnNavigatedTo: clearing .enc ThumbnailUrl for msg {msg.Id}");
                            msg.ThumbnailUrl = null;
                        }

                        // A message counts as a video by its MIME type, by its URL, or by a file
                        // name ending in one of five extensions, ignoring case, so "clip.MKV"
                        // matches.
                        var isVideo = (msg.ImageMimeType != null && msg.ImageMimeType.StartsWith("video/", StringComparison.OrdinalIgnoreCase))
                            || ImageUrlDetector.IsVideoUrl(msg.FileUrl)
                            || (msg.FileName != null && (
                                msg.FileName.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) ||
                                msg.FileName.EndsWith(".mov", StringComparison.OrdinalIgnoreCase) ||
                                msg.FileName.EndsWith(".avi", StringComparison.OrdinalIgnoreCase) ||
                                msg.FileName.EndsWith(".mkv", StringComparison.OrdinalIgnoreCase) ||
                                msg.FileName.EndsWith(".webm", StringComparison.OrdinalIgnoreCase)));
                        if (isVideo)
                        {
                            if (string.IsNullOrEmpty(msg.ImageMimeType))
                            {
                                msg.ImageMimeType = "video/mp4";
                                LogDebug($"OnNavigatedTo: set ImageMimeType=video/mp4 for msg {msg.Id}");
                            }
                            // Pre-populate thumbnail from already-downloaded video file
                            if (string.IsNullOrEmpty(msg.ThumbnailUrl))
                            {
                                var thumb = GetLocalVideoThumbnail(msg.FileUrl);
                                if (!string.IsNullOrEmpty(thumb))
                                {
                                    msg.ThumbnailUrl = thumb;
                                    LogDebug($"OnNavigatedTo: pre-populated thumbnail={thumb} for msg {msg.Id}");
                                }
                            }
                        }
                    }
                }
                // Every message of the conversation gets the same XMPP flag, and the summary is
                // linked only where none was set.
                var isXmppChat = !string.IsNullOrEmpty(SelectedMessage.Jid);
                foreach (var msg in SelectedMessage.MessageList!)
                {
                    if (msg.MsgSummary == null)
                        msg.MsgSummary = SelectedMessage;
                    msg.IsXmppMessage = isXmppChat;
                }
                _sourceCache.Clear();
                _sourceCache.AddOrUpdate(SelectedMessage.MessageList!);
                LogDebug($"OnNavigatedTo: Jid={SelectedMessage.Jid}, IsGroupChat={SelectedMessage.IsGroupChat}, MessageList.Count={SelectedMessage.MessageList.Count}, SourceCache.Count={_sourceCache.Count}");
                if (SelectedMessage.IsXmpp && SelectedMessage.IsGroupChat && !string.IsNullOrEmpty(SelectedMessage.Jid))
                {
                    EnsureJoinedToRoom(SelectedMessage);
                }

                // Generate thumbnails for videos that still need them (need download).
                if (GenerateVideoThumbnail != null)
                {
                    // Unlike the isVideo test above, this filter does not check the URL. Videos
                    // found that way were given "video/mp4" above when they had no MIME type, so
                    // they are still picked up here.
                    var videosNeedingThumbs = SelectedMessage.MessageList!
                        .Where(m => !string.IsNullOrEmpty(m.FileUrl) && string.IsNullOrEmpty(m.ThumbnailUrl) && (m.ImageMimeType != null && m.ImageMimeType.StartsWith("video/", StringComparison.OrdinalIgnoreCase) ||
                            (m.FileName != null && (m.FileName.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) ||
                                m.FileName.EndsWith(".mov", StringComparison.OrdinalIgnoreCase) ||
                                m.FileName.EndsWith(".avi", StringComparison.OrdinalIgnoreCase) ||
                                m.FileName.EndsWith(".mkv", StringComparison.OrdinalIgnoreCase) ||
                                m.FileName.EndsWith(".webm", StringComparison.OrdinalIgnoreCase))))).ToList();

                    LogDebug($"OnNavigatedTo: {videosNeedingThumbs.Count} video(s) still need thumbnails (need download)");
                    if (videosNeedingThumbs.Any())
                        GenerateVideoThumbnailsAsync(videosNeedingThumbs); // fire-and-forget, UI shows immediately
                }

                // Query MAM for conversation history from server
                if (!string.IsNullOrEmpty(SelectedMessage.Jid))
                {
                    // History is requested from the newest stored message onward, or from seven
                    // days back when the list is empty. The format uses the invariant culture so
                    // the timestamp is not localized.
                    var lastMsgDate = SelectedMessage.MessageList!.Any()
                        ? SelectedMessage.MessageList!.Max(m => m.Date).ToUniversalTime()
                        : DateTime.UtcNow.AddDays(-7);
                    var sinceUtc = lastMsgDate.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
                    _registrationControl!.XmppQueryMam(
                        SelectedMessage.XmppProfileId,
                        SelectedMessage.Jid,
                        sinceUtc,
                        SelectedMessage.IsGroupChat);
                }
            }

            if (navigationContext.Parameters.ContainsKey("FromRecents"))
            {
                // Remembered for NavigateBackToMaster, which returns to the recents views when
                // this is true.
                _fromRecents = navigationContext.Parameters.GetValue<bool>("FromRecents");
            }

            // Reset typing indicator and notify that the detail view is shown
            IsRemoteTyping = false;
            TypingIndicatorText = "";
            _isSendingComposing = false;
            _typingTimer?.Dispose();
            _ea.GetEvent<NavigateMessageDetail>().Publish();
        }

        private bool _fromRecents;

        /// <summary>
        /// Four targets, chosen by where the view was opened from and by desktop versus other
        /// platforms. Each passes its target name as the "viewtype" parameter.
        /// </summary>
        private void NavigateBackToMaster()
        {
            var parameters = new NavigationParameters();
            if (_fromRecents == true)
            {
                // Coming from recents detail view - go back to empty recents detail placeholder
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    parameters.Add("viewtype", "RecentsDetailEmpty");
                    _regionManager.RequestNavigate("RecentsDetailView", "RecentsDetailEmpty", parameters);
                }
                else
                {
                    parameters.Add("viewtype", "RecentsScreen");
                    _regionManager.RequestNavigate("MasterDetailView", "RecentsScreen", parameters);
                }
            }
            else
            {
                // Coming from default master view - back to default detail (empty)
                if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
                {
                    parameters.Add("viewtype", "MessagingTablet");
                    _regionManager.RequestNavigate("MasterDetailView", "MessagingTablet", parameters);
                }
                else
                {
                    parameters.Add("viewtype", "Messaging");
                    _regionManager.RequestNavigate("MasterDetailView", "Messaging", parameters);
                }
            }
        }

        /// <summary>
        /// Set by each upload path in SendImageAsync and cancelled by CancelUploadCommand. It is
        /// null when no upload is running.
        /// </summary>
        private CancellationTokenSource? _uploadCts;

        private bool _isFileUploading;
        /// <summary>
        /// AttachImage, SendImageAsync and HandleUploadProgress all write this flag and the two
        /// properties below. UploadProgress runs from 0 to 1.
        /// </summary>
        public bool IsFileUploading
        {
            get => _isFileUploading;
            set => SetProperty(ref _isFileUploading, value);
        }

        private double _uploadProgress;
        public double UploadProgress
        {
            get => _uploadProgress;
            set => SetProperty(ref _uploadProgress, value);
        }

        private string _uploadFilename = string.Empty;
        public string UploadFilename
        {
            get => _uploadFilename;
            set => SetProperty(ref _uploadFilename, value);
        }

        /// <summary>
        /// Backing field for PendingImagePath. The service fields below are assigned once in the
        /// constructor.
        /// </summary>
        private string? _pendingImagePath;
        private ISettingsService _settingsService;
        private IContactsService _contactsService;
        private IMessageUtility _msgUtility;
        private IXmppMessageUtility _xmppMsgUtility;
        private IMakeCall _makeCall;
        private ILookupContact _lookupContact;
        private IRegionManager _regionManager;
        private IFileUploadService _fileUploadService;
        private IFilePickerService _filePickerService;
    }
}
