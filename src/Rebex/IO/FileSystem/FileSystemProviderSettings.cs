/*
 * Keeps file system provider options in a SettingsHolder object that is replaced, not edited, on
 * each change. A setter copies the current holder, applies its change to the copy, and stores the
 * copy only if no other change got in first; otherwise it tries again. A locked instance rejects
 * every property change with a FileSystemException, and gexmm hands out such a locked snapshot. A
 * static default instance can be replaced, and setting LogWriter also turns logging on or off.
 */
using System;
using hqclv;

namespace Rebex.IO.FileSystem
{
    /// <summary>
    /// Once a holder is stored it is never edited through this class; each change builds and stores
    /// a new SettingsHolder, and readers go through Current.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Default")]
    public sealed class FileSystemProviderSettings
    {
        /// <summary>
        /// Holds the current SettingsHolder, which is swapped as a whole on each change.
        /// </summary>
        readonly usgxm<SettingsHolder> settings = new usgxm<SettingsHolder>();

        /// <summary>
        /// Static, so one default is shared by all code in the process; it starts as an unlocked
        /// instance with every flag false and no log writer.
        /// </summary>
        static readonly usgxm<FileSystemProviderSettings> defaultSettings =
        new usgxm<FileSystemProviderSettings>(new FileSystemProviderSettings());

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemProviderSettings"/> class.
        /// </summary>
        public FileSystemProviderSettings()
        {
            // Defaults for a new instance: all five flags false, no log writer, and unlocked, so
            // every setter works on it.
            ILogWriter a = null;
            settings.aszdo(new SettingsHolder(
            false,
            false,
            false,
            false,
            false,
            a,
            false));
        }

        /// <summary>
        /// Copies the values into a fresh holder with the given lock flag, so later changes to the
        /// source instance do not reach the new one.
        /// </summary>
        FileSystemProviderSettings(SettingsHolder settingsHolder, bool locked)
        {
            var a = new SettingsHolder(settingsHolder.EnableStrictChecks, settingsHolder.EnableGetLengthMethodForDirectories, settingsHolder.EnableGetContentMethodForDirectories, settingsHolder.EnableSaveContentMethodForDirectories, settingsHolder.EnableLogging, settingsHolder.LogWriter, locked);
            settings.aszdo(a);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable
        /// getting the length of directories.
        /// </summary>
        public bool EnableGetLengthMethodForDirectories
        {
            get => Current.EnableGetLengthMethodForDirectories;
            // Each setter passes a lambda that edits the unlocked copy made in UpdateSettings and
            // returns it for storing.
            set => UpdateSettings(holder =>
            {
                holder.EnableGetLengthMethodForDirectories = value;
                return holder;
            });
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable
        /// strict path checks.
        /// </summary>
        public bool EnableStrictChecks
        {
            get => Current.EnableStrictChecks;
            set => UpdateSettings(holder =>
            {
                holder.EnableStrictChecks = value;
                return holder;
            });
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable
        /// getting the content of directories.
        /// </summary>
        public bool EnableGetContentMethodForDirectories
        {
            get => Current.EnableGetContentMethodForDirectories;
            set => UpdateSettings(holder =>
            {
                holder.EnableGetContentMethodForDirectories = value;
                return holder;
            });
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable
        /// saving the content of directories.
        /// </summary>
        public bool EnableSaveContentMethodForDirectories
        {
            get => Current.EnableSaveContentMethodForDirectories;
            set => UpdateSettings(holder =>
            {
                holder.EnableSaveContentMethodForDirectories = value;
                return holder;
            });
        }

        /// <summary>
        /// Can be set on its own, so the logging flag may disagree with whether LogWriter is null.
        /// </summary>
        internal bool uhhpi
        {
            get => Current.EnableLogging;
            set => UpdateSettings(holder =>
            {
                holder.EnableLogging = value;
                return holder;
            });
        }

        /// <summary>
        /// Gets or sets the log writer. Can be null in which case no logging
        /// is performed.
        /// </summary>
        /// <value>The log writer.</value>
        /// <seealso cref="ILogWriter"/>
        public ILogWriter LogWriter
        {
            get => Current.LogWriter;
            // Both the writer and the logging flag change in one holder swap, so a reader never
            // sees one updated without the other.
            set => UpdateSettings(holder =>
            {
                holder.LogWriter = value;
                // A non-null writer turns logging on and null turns it off; for example, assigning
                // null leaves EnableLogging false.
                holder.EnableLogging = value != null;
                return holder;
            });
        }

        /// <summary>
        /// Gets or sets the default file system settings.
        /// Setting <see langword="null"/> is ignored.
        /// </summary>
        public static FileSystemProviderSettings Default
        {
        get
        {
            return (FileSystemProviderSettings) defaultSettings;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        set
        {
            // A null value leaves the previous default in place.
            if (value == null)
            {
                return;
            }

            defaultSettings.aszdo(value);
        }
        }

        SettingsHolder Current
        {
            get => settings.ysvoh;
        }
        /// <summary>
        /// Returns a locked snapshot of the current values, or this instance when it is already
        /// locked. For example, if EnableStrictChecks is true, the snapshot also reports true, and
        /// assigning any property on it throws FileSystemException.
        /// </summary>
        internal FileSystemProviderSettings gexmm()
        {
            var current = settings.ysvoh;
            if (!current.IsLocked)
            {
                return new FileSystemProviderSettings(settings.ysvoh, true);
            }

            return this;
        }

        void UpdateSettings(Func<SettingsHolder, SettingsHolder> update)
        {
            // The lock check comes before the copy, so a locked instance fails before the update
            // delegate runs.
            SettingsHolder original = Current;
            original.ThrowIfLocked();
            // The copy constructor always produces an unlocked holder, so the setters called
            // inside the update lambda do not throw.
            var changed = new SettingsHolder(original);
            changed = update(changed);
            // The predicate holds only while the stored holder is still the same object read at
            // the start; otherwise another update came first and this one is made again on it.
            if (!settings.twroj(changed, (stored, unused) => ReferenceEquals(stored, original)))
            {
                // The recursive call reads Current again and repeats the lock check and copy on
                // the newer holder; it recurses until one attempt is stored, with no limit on
                // attempts.
                UpdateSettings(update);
            }
        }

        /// <summary>
        /// Plain value holder whose setters all refuse changes once it is locked; the lock flag can
        /// only be set through the constructor.
        /// </summary>
        sealed class SettingsHolder
        {
            const string LockedMessage = "FileSystemSettings are locked.";

            bool loggingEnabled;

            bool getContentForDirectories;

            bool getLengthForDirectories;

            bool saveContentForDirectories;

            bool strictChecks;

            ILogWriter logWriter;

            bool locked;

            /// <summary>
            /// Copies every value except the lock flag, which is always false in the copy.
            /// </summary>
            public SettingsHolder(SettingsHolder originalSettings) : this(originalSettings.EnableStrictChecks, originalSettings.EnableGetLengthMethodForDirectories, originalSettings.EnableGetContentMethodForDirectories, originalSettings.EnableSaveContentMethodForDirectories, originalSettings.EnableLogging, originalSettings.LogWriter, false)
            {}

            /// <summary>
            /// IsLocked is assigned last because the property setters above call ThrowIfLocked; the
            /// field starts false, so assigning it first would make building a locked holder throw.
            /// </summary>
            public SettingsHolder(bool enableStrictChecks, bool enableGetLengthMethodForDirectories, bool enableGetContentMethodForDirectories, bool enableSaveContentMethodForDirectories, bool enableLogging, ILogWriter logWriter, bool locked)
            {
                EnableStrictChecks = enableStrictChecks;
                EnableGetLengthMethodForDirectories = enableGetLengthMethodForDirectories;
                EnableGetContentMethodForDirectories = enableGetContentMethodForDirectories;
                EnableSaveContentMethodForDirectories = enableSaveContentMethodForDirectories;
                EnableLogging = enableLogging;
                LogWriter = logWriter;
                IsLocked = locked;
            }

            public bool EnableStrictChecks
            {
                get => strictChecks;
                set
                {
                    ThrowIfLocked();
                    strictChecks = value;
                }
            }

            public bool EnableGetLengthMethodForDirectories
            {
                get => getLengthForDirectories;
                set
                {
                    ThrowIfLocked();
                    getLengthForDirectories = value;
                }
            }

            public bool EnableGetContentMethodForDirectories
            {
                get => getContentForDirectories;
                set
                {
                    ThrowIfLocked();
                    getContentForDirectories = value;
                }
            }

            public bool EnableSaveContentMethodForDirectories
            {
                get => saveContentForDirectories;
                set
                {
                    ThrowIfLocked();
                    saveContentForDirectories = value;
                }
            }

            public bool EnableLogging
            {
                get => loggingEnabled;
                set
                {
                    ThrowIfLocked();
                    loggingEnabled = value;
                }
            }

            public ILogWriter LogWriter
            {
                get => logWriter;
                set
                {
                    ThrowIfLocked();
                    logWriter = value;
                }
            }

            /// <summary>
            /// The setter is private, so the lock state is fixed once the constructor finishes.
            /// </summary>
            public bool IsLocked
            {
                get => locked;
                private set
                {
                    locked = value;
                }
            }

            /// <summary>
            /// Called by every setter here and by UpdateSettings before copying, so both paths
            /// report the same exception and message.
            /// </summary>
            public void ThrowIfLocked()
            {
                if (IsLocked)
                {
                    throw new FileSystemException(LockedMessage);
                }
            }
        }
    }
}
