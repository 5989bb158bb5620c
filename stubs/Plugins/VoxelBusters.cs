// Stand-in for VoxelBusters Native Plugins: SingletonPattern, NPBinding and its GameServices (a local Google Play Games user,
// achievements and best scores kept in PluginStandIns/achievements and best_scores, as the account keeps them),
// NotificationService (scheduled local notifications kept and posted when due), Sharing and UI (notifications, share sheet,
// toasts and alert dialogs printed on stdout).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.DesignPatterns;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.DesignPatterns
{
    public class SingletonPattern<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T instance;
        [NonSerialized] protected bool isInitialized;

        // The existing T (registered by its Awake/OnEnable), else a new GameObject named after T; Init() runs once.
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    instance = go.AddComponent<T>();
                    instance.name = typeof(T).Name;
                    (instance as SingletonPattern<T>)?.Init();
                }
                return instance;
            }
        }

        void Awake()
        {
            if (instance == null) { instance = this as T; Init(); }
            else if (instance != this) Destroy(gameObject);
        }

        void OnEnable() { if (instance == null) { instance = this as T; Init(); } }

        protected virtual void Init()
        {
            if (isInitialized) return;
            isInitialized = true;
            if (transform.parent == null) DontDestroyOnLoad(gameObject);
        }

        protected virtual void OnDestroy() { if (instance == this) instance = null; }
    }
}

namespace VoxelBusters.NativePlugins
{
    public enum eLeaderboardTimeScope { TODAY, WEEK, ALL_TIME }
    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }
    public enum eToastMessageLength { SHORT, LONG }

    public abstract class LocalUser
    {
        public abstract string Identifier { get; }
        public abstract string Name { get; }
        public abstract bool IsAuthenticated { get; }
        public abstract void Authenticate(Action<bool, string> onCompletion);
        public abstract void SignOut(Action<bool, string> onCompletion);
        public abstract void GetImageAsync(Action<Texture2D, string> onCompletion);
    }

    public abstract class Achievement
    {
        public abstract string Identifier { get; }
        public abstract double PercentageCompleted { get; }
        public bool Completed { get { return PercentageCompleted >= 100d; } }
    }

    // Google Play Games as seen from this machine: one local player, progress kept across starts.
    public class GameServices
    {
        // Hosts/tests: steps needed to complete an achievement (1 when not listed).
        public static readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();

        const string NotAuthenticated = "The requested operation could not be completed because local player has not been authenticated.";

        readonly Dictionary<string, double> progress = PluginLoop.ReadKept<Dictionary<string, double>>("achievements");
        readonly Dictionary<string, long> bestScores = PluginLoop.ReadKept<Dictionary<string, long>>("best_scores");
        readonly Player player = new Player();

        class Player : LocalUser
        {
            bool authenticated;
            // The phone's Google account: one a phone (its data folder), so that another phone starts another game account.
            public override string Identifier { get { return authenticated ? "g" + PluginLoop.LocalUserId("google|" + UnityEngine.Application.persistentDataPath).Substring(0, 15) : null; } }
            public override string Name { get { return authenticated ? (string.IsNullOrEmpty(Environment.UserName) ? "Local Player" : Environment.UserName) : null; } }
            public override bool IsAuthenticated { get { return authenticated; } }

            public override void Authenticate(Action<bool, string> onCompletion)
            {
                PluginLoop.Post(() => { authenticated = true; onCompletion?.Invoke(true, null); });
            }

            public override void SignOut(Action<bool, string> onCompletion)
            {
                PluginLoop.Post(() => { bool was = authenticated; authenticated = false; onCompletion?.Invoke(was, was ? null : NotAuthenticated); });
            }

            // The player's picture: a local player has none, so the blank placeholder.
            public override void GetImageAsync(Action<Texture2D, string> onCompletion)
            {
                PluginLoop.Post(() =>
                {
                    if (!authenticated) { onCompletion?.Invoke(null, NotAuthenticated); return; }
                    var texture = new Texture2D(2, 2);
                    texture.LoadImage(System.IO.File.ReadAllBytes(new Uri(PluginLoop.BlankImageUrl).LocalPath));
                    onCompletion?.Invoke(texture, null);
                });
            }
        }

        class Entry : Achievement
        {
            readonly GameServices owner; readonly string id;
            public Entry(GameServices o, string i) { owner = o; id = i; }
            public override string Identifier { get { return id; } }
            public override double PercentageCompleted { get { return owner.progress.TryGetValue(id, out double p) ? p : 0d; } }
        }

        public LocalUser LocalUser { get { return player; } }

        public bool IsAvailable() { return true; }

        // The achievements reported so far.
        public void LoadAchievements(Action<Achievement[], string> onCompletion)
        {
            PluginLoop.Post(() =>
            {
                if (!player.IsAuthenticated) { onCompletion?.Invoke(null, NotAuthenticated); return; }
                onCompletion?.Invoke(progress.Keys.Select(k => (Achievement)new Entry(this, k)).ToArray(), null);
            });
        }

        public Achievement CreateAchievementWithGlobalID(string globalID)
        {
            return string.IsNullOrEmpty(globalID) ? null : new Entry(this, globalID);
        }

        public int GetNoOfStepsForCompletingAchievement(string globalID)
        {
            return globalID != null && AchievementSteps.TryGetValue(globalID, out int n) && n > 0 ? n : 1;
        }

        public void ReportProgressWithGlobalID(string globalID, double percentageCompleted, Action<bool, string> onCompletion)
        {
            PluginLoop.Post(() =>
            {
                if (!player.IsAuthenticated) { onCompletion?.Invoke(false, NotAuthenticated); return; }
                double p = Math.Max(0d, Math.Min(100d, percentageCompleted));
                progress[globalID] = progress.TryGetValue(globalID, out double old) ? Math.Max(old, p) : p;
                PluginLoop.WriteKept("achievements", progress);
                onCompletion?.Invoke(true, null);
            });
        }

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            PluginLoop.Post(() =>
            {
                if (!player.IsAuthenticated) { onCompletion?.Invoke(false, NotAuthenticated); return; }
                if (!bestScores.TryGetValue(globalID, out long best) || score > best) bestScores[globalID] = score;
                PluginLoop.WriteKept("best_scores", bestScores);
                onCompletion?.Invoke(true, null);
            });
        }

        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            PluginLoop.Post(() =>
            {
                if (!player.IsAuthenticated) { onCompletion?.Invoke(NotAuthenticated); return; }
                string list = progress.Count == 0 ? "none" : string.Join(", ", progress.Select(p => p.Key + " " + Math.Round(p.Value) + "%"));
                Console.Out.WriteLine("[GameServices] achievements: " + list);
                Console.Out.Flush();
                onCompletion?.Invoke(null);
            });
        }

        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            PluginLoop.Post(() =>
            {
                if (!player.IsAuthenticated) { onCompletion?.Invoke(NotAuthenticated); return; }
                string best = bestScores.TryGetValue(globalID, out long s) ? player.Name + " " + s : "no scores";
                Console.Out.WriteLine("[GameServices] leaderboard " + globalID + " (" + timeScope + "): " + best);
                Console.Out.Flush();
                onCompletion?.Invoke(null);
            });
        }
    }

    [Flags] public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public class CrossPlatformNotification
    {
        public string AlertBody;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public IDictionary UserInfo;
        public AndroidSpecificProperties AndroidProperties;

        public class AndroidSpecificProperties { public string ContentTitle; public string Tag; }
    }

    // The phone's notification centre: keeps the scheduled local notifications and posts each when its time comes
    // ("[Notification] title: text" on stdout, as the status bar lists it).
    public class NotificationService
    {
        public bool IsRegisteredForRemoteNotifications { get; private set; }
        public NotificationType RegisteredTypes { get; private set; }
        readonly Dictionary<string, CrossPlatformNotification> scheduled = new Dictionary<string, CrossPlatformNotification>();
        int nextId;
        bool watching;

        public void RegisterNotificationTypes(NotificationType types) { RegisteredTypes = types; }

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            string id = (++nextId).ToString();
            scheduled[id] = notification;
            Debug.Log("[NotificationService] scheduled " + id + " at " + notification.FireDate + ": " + notification.AlertBody);
            if (!watching) { watching = true; PluginLoop.Post(PostDue); }
            return id;
        }

        void PostDue()
        {
            foreach (var due in scheduled.Where(p => p.Value.FireDate <= DateTime.Now).ToList())
            {
                scheduled.Remove(due.Key);
                Console.Out.WriteLine("[Notification] " + (due.Value.AndroidProperties != null ? due.Value.AndroidProperties.ContentTitle : "") + ": " + due.Value.AlertBody);
                Console.Out.Flush();
            }
            if (scheduled.Count > 0) PluginLoop.Post(PostDue); else watching = false;
        }

        public void CancelLocalNotification(string id) { scheduled.Remove(id); }
        public void CancelAllLocalNotification() { scheduled.Clear(); }

        public void RegisterForRemoteNotifications()
        {
            IsRegisteredForRemoteNotifications = true;
            Debug.Log("[NotificationService] registered for remote notifications");
        }
    }

    public class ShareSheet { public string Text; }

    // The phone's share sheet: prints what it is given.
    public class Sharing
    {
        public void ShowView(ShareSheet sheet, Action<string> onCompletion)
        {
            Console.Out.WriteLine("[Share] " + sheet.Text);
            Console.Out.Flush();
            PluginLoop.Post(() => onCompletion?.Invoke("SHARED"));
        }
    }

    public class UI
    {
        // Hosts/tests: the buttons the next alert dialogs answer with (else the first button).
        public static readonly Queue<string> NextAlertButtons = new Queue<string>();

        public void ShowToast(string message, eToastMessageLength length)
        {
            Console.Out.WriteLine("[Toast] " + message);
            Console.Out.Flush();
        }

        // Prints the dialog and answers on the next frame.
        public void ShowAlertDialogWithMultipleButtons(string title, string message, string[] buttons, Action<string> onCompletion)
        {
            string answer = NextAlertButtons.Count > 0 ? NextAlertButtons.Dequeue() : (buttons != null && buttons.Length > 0 ? buttons[0] : null);
            Console.Out.WriteLine("[Dialog] " + title + ": " + message + " [" + string.Join(" | ", buttons ?? new string[0]) + "] -> " + answer);
            Console.Out.Flush();
            PluginLoop.Post(() => onCompletion?.Invoke(answer));
        }
    }
}

public class NPBinding : SingletonPattern<NPBinding>
{
    static GameServices gameServices;
    static NotificationService notificationService;
    static UI ui;
    static Sharing sharing;
    static Billing billing;

    public static GameServices GameServices { get { return gameServices ?? (gameServices = new GameServices()); } }
    public static NotificationService NotificationService { get { return notificationService ?? (notificationService = new NotificationService()); } }
    public static UI UI { get { return ui ?? (ui = new UI()); } }
    public static Sharing Sharing { get { return sharing ?? (sharing = new Sharing()); } }
    public static Billing Billing { get { return billing ?? (billing = new Billing()); } }
}
