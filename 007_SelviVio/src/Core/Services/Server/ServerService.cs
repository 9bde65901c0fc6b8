/*
 * Wraps one Firebase app (auth, Firestore, Storage) behind static callback methods for accounts,
 * events, per-event data, numeric ids, avatars and server time. Each public method starts an async
 * Task and passes it to ProcessTask, which resumes on the Unity main thread and routes the outcome
 * to onSuccess, or to onAnyFail followed by onFail with a ServerFailKind. Init must run first
 * because every Firebase field is set there. Much of the shared state is static: Account, the
 * cached account events and the user id. CreateStartEventData reads all three, so the account,
 * available events and user id requests should complete before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Services.Server.Constants;
using SelviVio.Core.Services.Server.Model.Data;
using SelviVio.Core.Services.Server.Model.Enumerations;
using Firebase;
using Firebase.Auth;
using Firebase.Extensions;
using Firebase.Firestore;
using Firebase.Storage;
using SelviVio.Libs.SerializationLib.Model.Data.Stored;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using UnityEngine;
using UnityEngine.Networking;
using PrinoNo.AssFramework.Core.Services;
using ExceptionUtil = PrinoNo.CoreLib.Utils.DotnetOnlyBased.ExceptionUtil;
using Random = UnityEngine.Random;

namespace SelviVio.Core.Services.Server
{
  public class ServerService : BaseMonoService<ServerService>
  {
    /// <summary>
    /// Set by the first auth state change; InitCachedUserCoroutine waits on it before running its
    /// callback.
    /// </summary>
    private static bool _cachedUserWasInit;

    private const string En = "en";
    private const string Ua = "ua";
    /// <summary>
    /// Placeholders in order: auth user id, Firebase project id, language code, URL-escaped user
    /// name.
    /// </summary>
    private const string UrlFormat = "https://app-host.example/fbphoto.html?userid={0}&dbname={1}&lang={2}&name={3}";
    private const string RequestingFormat = "Requesting data for user {0}...";
    /// <summary>
    /// Inclusive bounds for generated ids. A start id outside them is replaced by a random one in
    /// FindNonExistDocId.
    /// </summary>
    private const int MinId = 32767;
    private const int MaxId = 2147483646;

    /// <summary>
    /// Replaced, not mutated, by RequestAccount, SignOut and DeleteAccount, so callers should not
    /// hold on to an old reference.
    /// </summary>
    public static AccountData Account { get; private set; } = new AccountData();

    /// <summary>
    /// Numeric user id from RequestUserId; zero until that request succeeds.
    /// </summary>
    private static int _userId;
    /// <summary>
    /// Server time in Unix seconds from the last RequestServerTime, paired with the realtime clock
    /// reading taken when it arrived.
    /// </summary>
    private static double _lastServerTime;
    private static float _realtimeServerTimeReceived;

    /// <summary>
    /// Account events from the last RequestAvailableEvents, used by CreateStartEventData for
    /// per-event overrides; empty if that request failed.
    /// </summary>
    private static IEnumerable<AccountEventData> _accountEvents = Array.Empty<AccountEventData>();

    #region Core
    
    private static FirebaseApp _firebaseApp;
    private static FirebaseAuth _firebaseAuth;
    private static FirebaseFirestore _firebaseFirestore;
    private static FirebaseStorage _firebaseStorage;
    
    /// <summary>
    /// Throws if Init has not run, since _firebaseAuth is set there.
    /// </summary>
    public static bool ExistAuthUser => _firebaseAuth.CurrentUser != null;
    /// <summary>
    /// Throws when nobody is signed in, so every document path built from it needs a signed-in
    /// user.
    /// </summary>
    public static string AuthUserId => _firebaseAuth.CurrentUser.UserId;
    /// <summary>
    /// Lower-cased so it matches the account-event document names; empty when signed out.
    /// </summary>
    public static string AuthEmail => _firebaseAuth.CurrentUser?.Email.ToLower() ?? string.Empty;


    /// <summary>
    /// Runs onInit once the first auth state change has fired, which may already have happened.
    /// </summary>
    public static void InitCachedUser(Action onInit)
    {
      Instance.StartCoroutine(InitCachedUserCoroutine(onInit));
    }
    
    public static void CreateEmailPassword(string email, string password, System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(CreateEmailPassword(email, password), onSuccess, onAnyFail, onFail);
    }
    
    public static void SendEmailVerification(System.Action onSuccess = null, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(SendEmailVerification(), onSuccess, onAnyFail, onFail);
    }
    
    public static void LoginEmailPassword(string email, string password, System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(LoginEmailPassword(email, password), onSuccess, onAnyFail, onFail);
    }

    /// <summary>
    /// Also drops the local Account for a blank one so no data from the old user remains in memory.
    /// </summary>
    public static void SignOut()
    {
      _firebaseAuth.SignOut();
      Account = new AccountData();
    }

    public static void ResetPassword(string email, Action onSuccess, Action onAnyFail = null, Action<ServerFailKind> onFail = null)
    {
      ProcessTask(ResetPassword(email), onSuccess, onAnyFail, onFail);
    }

    private static async Task CreateEmailPassword(string email, string password)
    {
      await _firebaseAuth.CreateUserWithEmailAndPasswordAsync(email, password);
    }
    
    private static async Task SendEmailVerification()
    {
      // Needs a signed-in user, usually the one just created or logged in.
      await _firebaseAuth.CurrentUser.SendEmailVerificationAsync();
    }

    private static async Task LoginEmailPassword(string email, string password)
    {
      await _firebaseAuth.SignInWithEmailAndPasswordAsync(email, password);
    }
    
    private static async Task ResetPassword(string email)
    {
      await _firebaseAuth.SendPasswordResetEmailAsync(email);
    }

    private static async Task DeleteAuthAccount()
    {
      await _firebaseAuth.CurrentUser.DeleteAsync();
    }

    /// <summary>
    /// Subscribed in Init. Every state change, sign-in or sign-out, marks the cached user as known.
    /// A sign-in also records a timestamp with no callbacks, so its result is ignored.
    /// </summary>
    private static void AuthStateHandler(object sender, EventArgs e)
    {
      _cachedUserWasInit = true;
      
      if (ExistAuthUser)
      {
        UpdateSignInTimestamp(null);
      }
    }

    private static IEnumerator InitCachedUserCoroutine(System.Action onInit)
    {
      // Polls once per frame until AuthStateHandler has run at least once.
      yield return new WaitUntil(() => _cachedUserWasInit);
      
      onInit?.Invoke();
    }
    
    #endregion
    
    #region Photo request
    
    private static CollectionReference FbAvatarUrlsCollection => _firebaseFirestore.Collection("fbAvatarUrls");
    private static DocumentReference FbAvatarDocument => FbAvatarUrlsCollection.Document(AuthUserId);

    /// <summary>
    /// Builds the external page link that later leaves an avatar URL in the user's fbAvatarUrls
    /// document; useEn picks "en", otherwise "ua". The name is URL-escaped so spaces or ampersands
    /// cannot break the query string.
    /// </summary>
    public static string GetAddPhotoFromFbUrl(string userName, bool useEn)
    {
      var projectId = Values.AppOptions.ProjectId;
      var lang = useEn ? En : Ua;
      var name = UnityWebRequest.EscapeURL(userName);
      return string.Format(UrlFormat, AuthUserId, projectId, lang, name);
    }

    public static void RequestPhotoFromFb(System.Action<string> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(RequestPhotoFromFb(), onSuccess, onAnyFail, onFail);
    }

    /// <summary>
    /// Reads from the server only. If a URL is found, the document is deleted so the same URL is
    /// returned once. A missing document yields null, which ProcessTask reports as ResultIsNull
    /// rather than success.
    /// </summary>
    private static async Task<string> RequestPhotoFromFb()
    {
      var snapshot = await FbAvatarDocument.GetSnapshotAsync(Source.Server);

      string url = null;
      
      if (snapshot.Exists)
      {
        url = snapshot.GetValue<string>("AvatarUrl");
        await FbAvatarDocument.DeleteAsync();
      }

      return url;
    }
    
    #endregion

    #region Account

    private static CollectionReference AccountsCollection => _firebaseFirestore.Collection("accounts");
    private static CollectionReference AccountsEventsCollection => _firebaseFirestore.Collection("accountsEvents");
    private static CollectionReference SignInTimestampsCollection => _firebaseFirestore.Collection("signInTimestamps");
    private static DocumentReference AccountDocument => AccountsCollection.Document(AuthUserId);
    private static DocumentReference SignInTimestampDocument => SignInTimestampsCollection.Document(AuthUserId);

    /// <summary>
    /// On success the fetched document replaces Account. A missing document gives a null result, so
    /// onFail gets ResultIsNull and Account is left unchanged.
    /// </summary>
    public static void RequestAccount(System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      RequestAccount(a =>
        {
          Account = a;
          onSuccess.Invoke();
        },
        onAnyFail, onFail);
    }

    /// <summary>
    /// Writes the whole current Account with SetAsync, replacing the stored document rather than
    /// merging fields.
    /// </summary>
    public static void UpdateAccount(System.Action onSuccess = null, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(UpdateAccount(Account), onSuccess, onAnyFail, onFail);
    }

    public static void DeleteAccount(System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(DeleteAccount(), onSuccess, onAnyFail, onFail);
    }

    /// <summary>
    /// Keys are e-mail addresses; each value is stored as that address's entry for eventId.
    /// </summary>
    public static void UpdateAccountEvents(int eventId, IDictionary<string, AccountEventData> dataByEmail, System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(UpdateAccountEvents(eventId, dataByEmail), onSuccess, onAnyFail, onFail);
    }

    private static void UpdateSignInTimestamp(System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(UpdateSignInTimestamp(), onSuccess, onAnyFail, onFail);
    }

    private static void RequestAccount(System.Action<AccountData> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(RequestAccount(),  onSuccess, onAnyFail, onFail);
    }

    /// <summary>
    /// Source.Server bypasses any local cache and fails when offline instead of returning stale
    /// data.
    /// </summary>
    private static async Task<AccountData> RequestAccount()
    {
      var snapshot = await AccountDocument.GetSnapshotAsync(Source.Server);
      return snapshot.Exists ? snapshot.ConvertTo<AccountData>() : null;
    }

    private static async Task UpdateAccount(AccountData data)
    {
      await AccountDocument.SetAsync(data);
    }

    /// <summary>
    /// The Firestore document is deleted before the auth account because AccountDocument builds its
    /// path from the current auth user, which is gone after DeleteAsync. If the document delete
    /// fails, the auth account is kept.
    /// </summary>
    private static async Task DeleteAccount()
    {
      await AccountDocument.DeleteAsync();
      await DeleteAuthAccount();
      Account = new AccountData();
    }

    private static void RequestAccountEvents(System.Action<IEnumerable<AccountEventData>> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(RequestAccountEvents(),  onSuccess, onAnyFail, onFail);
    }
    
    private static async Task<IEnumerable<AccountEventData>> RequestAccountEvents()
    {
      // A signed-out user has no e-mail, so no request is made and the result is empty rather than
      // a failure.
      return string.IsNullOrEmpty(AuthEmail) ? Array.Empty<AccountEventData>() : await RequestAccountEvents(AuthEmail);
    }

    private static async Task<IEnumerable<AccountEventData>> RequestAccountEvents(string email)
    {
      var snapshot = await GetAccountEventsCollection(email).GetSnapshotAsync(Source.Server);
      // Each document in accountsEvents/{email}/events becomes one AccountEventData.
      return snapshot?.Select(d => d.ConvertTo<AccountEventData>()) ?? Array.Empty<AccountEventData>();
    }
    
    /// <summary>
    /// All writes go in one batch and are committed together. The EventId of each passed object is
    /// overwritten with eventId, so callers see that change on their own objects. An empty
    /// dictionary commits an empty batch.
    /// </summary>
    private static async Task UpdateAccountEvents(int eventId, IDictionary<string, AccountEventData> dataByEmail)
    {
      var batch = _firebaseFirestore.StartBatch();
      var documentName = eventId.ToString();

      foreach (var pair in dataByEmail)
      {
        var document = GetAccountEventsCollection(pair.Key).Document(documentName);
        var data = pair.Value;
        data.EventId = eventId;

        batch.Set(document, data);
      }
      
      await batch.CommitAsync();
    }
    
    /// <summary>
    /// Checked again because the auth state may change between the handler and this task.
    /// </summary>
    private static async Task UpdateSignInTimestamp()
    {
      if (ExistAuthUser)
      {
        await SignInTimestampDocument.SetAsync(ServerDocuments.TimeData);
      }
    }

    /// <summary>
    /// Path is accountsEvents/{email}/events, so entries are keyed by the exact e-mail string
    /// given. Only AuthEmail is lower-cased; keys passed to UpdateAccountEvents are used as given.
    /// </summary>
    private static CollectionReference GetAccountEventsCollection(string email)
    {
      return AccountsEventsCollection.Document(email).Collection("events");
    }
    
    #endregion

    #region Start

    /// <summary>
    /// Must run before any other member, since every Firebase reference is created here. With
    /// persistence off, Firestore keeps no on-disk cache between sessions.
    /// </summary>
    public static void Init()
    {
      _firebaseApp = FirebaseApp.Create(Values.AppOptions, "selviVio");
      _firebaseAuth = FirebaseAuth.GetAuth(_firebaseApp);
      _firebaseFirestore = FirebaseFirestore.GetInstance(_firebaseApp);
      _firebaseStorage = FirebaseStorage.GetInstance(_firebaseApp);
      
      _firebaseAuth.StateChanged += AuthStateHandler;
      _firebaseFirestore.Settings.PersistenceEnabled = false;
    }

    /// <summary>
    /// Fills the start payload from the event, the signed-in account and the cached account event
    /// with a matching EventId. A non-empty special name, position or company from that entry
    /// replaces the account value. For example, SpecialName "Host" with Account.Name "Ann" gives
    /// "Host", and an empty SpecialName gives "Ann". Without a matching entry the roles mask is 0.
    /// </summary>
    public static StartEventData CreateStartEventData(EventData eventData)
    {
      var startEventData = new StartEventData();
      var accountEvent = _accountEvents.FirstOrDefault(d => d.EventId == eventData.EventId);

      var specialName = accountEvent?.SpecialName;
      var specialPosition = accountEvent?.SpecialPosition;
      var specialCompany = accountEvent?.SpecialCompany;

      startEventData._userId = _userId;
      startEventData._userName = string.IsNullOrEmpty(specialName) ? Account.Name : specialName;
      startEventData._userPosition = string.IsNullOrEmpty(specialPosition) ? Account.Position : specialPosition;
      startEventData._userCompany = string.IsNullOrEmpty(specialCompany) ? Account.Company : specialCompany;
      startEventData._userPhotoUrl = Account.CustomPhotoUrl;
      startEventData._userPlayerRolesMask = accountEvent?.StartPlayerRolesMask ?? 0;
      startEventData._userEmail = AuthEmail;
      startEventData._eventId = eventData.EventId;
      startEventData._eventLocalizationNames = eventData.NameLocalizations;
      startEventData._contentStepsAddress = eventData.ContentStepsAddress;
      startEventData._eventVersion = eventData.EventVersion;
      startEventData._isPrivateEvent = eventData.IsPrivate;
      
      return startEventData;
    }
    
    #endregion
    
    #region Activity

    public static void RequestActivity<TResult>(int eventId, int activityId, int dataId, Action<TResult> onSuccess, System.Action onAnyFail = null,
      System.Action<ServerFailKind> onFail = null) where TResult : ActivityStoredData
    {
      ProcessTask(RequestActivity<TResult>(eventId, activityId, dataId),  onSuccess, onAnyFail, onFail);
    }

    public static void UpdateActivity(int eventId, ActivityStoredData data,
      System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(UpdateActivity(eventId, data), onSuccess, onAnyFail, onFail);
    }
    
    /// <summary>
    /// Documents live at eventsRelated/{eventId}/activities/{activityId}/data/{dataId}.
    /// </summary>
    private static async Task<TResult> RequestActivity<TResult>(int eventId, int activityId, int dataId) where TResult : ActivityStoredData
    {
      return await RequestData<TResult>(GetActivityDocument(eventId, activityId, dataId));
    }

    private static async Task UpdateActivity(int eventId, ActivityStoredData data)
    {
      // The document path comes from the data's own ActivityId and DataId, so these must be set
      // before the update.
      await GetActivityDocument(eventId, data.ActivityId, data.DataId).SetAsync(data);
    }

    #endregion

    #region Shared

    public static void RequestShared<TResult>(int eventId, int dataId, Action<TResult> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null) where TResult : SharedStoredData
    {
      ProcessTask(RequestShared<TResult>(eventId, dataId),  onSuccess, onAnyFail, onFail);
    }
    
    public static void UpdateShared(int eventId, SharedStoredData data, System.Action onSuccess = null, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      // Cast to the base type before calling the private overload, which only needs DataId for the
      // path.
      ProcessTask(UpdateShared(eventId, (StoredSerializedData)data), onSuccess, onAnyFail, onFail);
    }
    
    private static async Task<TResult> RequestShared<TResult>(int eventId, int dataId) where TResult : SharedStoredData
    {
      return await RequestData<TResult>(GetSharedDocument(eventId, dataId));
    }
    
    private static async Task UpdateShared(int eventId, StoredSerializedData data)
    {
      // Path eventsRelated/{eventId}/shared/{dataId}; SetAsync replaces any existing document.
      await GetSharedDocument(eventId, data.DataId).SetAsync(data);
    }

    #endregion

    #region User

    public static void RequestUser<TResult>(int eventId, int userId, int dataId, Action<TResult> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null) where TResult : UserStoredData
    {
      ProcessTask(RequestUser<TResult>(eventId, userId, dataId),  onSuccess, onAnyFail, onFail);
    }
    
    public static void RequestAllUser<TResult>(int eventId, int dataId, Action<IReadOnlyList<TResult>> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null) where TResult : UserStoredData
    {
      ProcessTask(RequestAllEventUser<TResult>(eventId, dataId),  onSuccess, onAnyFail, onFail);
    }
    
    public static void UpdateUser(int eventId, UserStoredData data, System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(UpdateUser(eventId, data), onSuccess, onAnyFail, onFail);
    }
    
    private static async Task<TResult> RequestUser<TResult>(int eventId, int userId, int dataId) where TResult : UserStoredData
    {
      return await RequestData<TResult>(GetUserDocument(eventId, userId, dataId));
    }

    /// <summary>
    /// Lists every document under eventsRelated/{eventId}/users and skips ids that do not parse as
    /// integers. It then fetches each user's dataId document one after another and leaves out users
    /// without one. One server read is made per user, so time grows with the number of users. An
    /// empty list is still returned as success.
    /// </summary>
    private static async Task<IReadOnlyList<TResult>> RequestAllEventUser<TResult>(int eventId, int dataId) where TResult : UserStoredData
    {
      var collection = GetUsersCollection(eventId);
      var results = new List<TResult>();
      var documentSnapshot = await collection.GetSnapshotAsync(Source.Server);
      
      foreach (var document in documentSnapshot.Documents)
      {
        if (document.Exists && int.TryParse(document.Id, out var userId))
        {
          var result = await RequestUser<TResult>(eventId, userId, dataId);
          
          if (result != null)
          {
            results.Add(result);
          }
        }
      }
      
      return results;
    }
    
    private static async Task UpdateUser(int eventId, UserStoredData data)
    {
      // UserId and DataId on the data pick the document, so one user's object cannot be written
      // under another id.
      await GetUserDocument(eventId, data.UserId, data.DataId).SetAsync(data);
    }
    
    #endregion
    
    #region Event

    private static CollectionReference EventsCollection => _firebaseFirestore.Collection("events");
    
    /// <summary>
    /// Account events are fetched first and cached, then events are requested with them. If that
    /// first step fails, the cache is cleared and events are still requested with no private ids.
    /// onFail is forwarded to both steps, so the caller may receive a fail kind and still later get
    /// onSuccess.
    /// </summary>
    public static void RequestAvailableEvents(Action<IEnumerable<EventData>> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      RequestAccountEvents(
        ae =>
        {
          _accountEvents = ae;
          RequestEvents(_accountEvents, onSuccess, onAnyFail, onFail);
        },
        () =>
        {
          _accountEvents = Array.Empty<AccountEventData>();
          RequestEvents(_accountEvents, onSuccess, onAnyFail, onFail);
        }, 
        onFail);
    }

    public static void RequestAllEvents(Action<IEnumerable<EventData>> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(RequestAllEvents(), onSuccess, onAnyFail, onFail);
    }

    public static void UpdateEvent(EventData data, System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(UpdateEvent(data), onSuccess, onAnyFail, onFail);
    }

    private static void RequestEvents(IEnumerable<AccountEventData> accountEvents, Action<IEnumerable<EventData>> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(RequestEvents(accountEvents), onSuccess, onAnyFail, onFail);
    }
    
    /// <summary>
    /// Returns all actual public events plus actual private events whose document id matches an
    /// account event id. Ids are turned into strings because document ids are strings. For example,
    /// account events with EventId 5 and 9 match private documents "5" and "9".
    /// </summary>
    private static async Task<IEnumerable<EventData>> RequestEvents(IEnumerable<AccountEventData> accountEvents)
    {
      var events = new List<EventData>();
      var ids = accountEvents.Select(e => (object)e.EventId.ToString()).ToList();
      var actual = EventsCollection.WhereEqualTo("IsActual", true);

      var publicSnapshot = await actual
        .WhereEqualTo("IsPrivate", false)
        .GetSnapshotAsync(Source.Server);
      AddEvents(events, publicSnapshot);

      // With no account events the private query is skipped, so only public events are returned.
      if (ids.Count > 0)
      {
        var privateSnapshot = await actual
          .WhereEqualTo("IsPrivate", true)
          .WhereIn(FieldPath.DocumentId, ids)
          .GetSnapshotAsync(Source.Server);
        AddEvents(events, privateSnapshot);
      }

      return events;
    }
    
    /// <summary>
    /// Reads every event with no IsActual or IsPrivate filter.
    /// </summary>
    private static async Task<IEnumerable<EventData>> RequestAllEvents()
    {
      var snapshot = await EventsCollection.GetSnapshotAsync(Source.Server);
      return snapshot?.Select(d => d.ConvertTo<EventData>());
    }

    private static async Task UpdateEvent(EventData data)
    {
      await GetEventDocument(data.EventId).SetAsync(data);
    }

    private static DocumentReference GetEventDocument(int eventId)
    {
      return EventsCollection.Document(eventId.ToString());
    }

    /// <summary>
    /// Tolerates a null snapshot by adding nothing.
    /// </summary>
    private static void AddEvents(List<EventData> events, QuerySnapshot snapshot)
    {
      var snapshotEvents = snapshot?.Select(d => d.ConvertTo<EventData>());
      
      if (snapshotEvents != null)
      {
        events.AddRange(snapshotEvents);
      }
    }
    
    #endregion
    
    #region Id
    
    /// <summary>
    /// Locally stored values, used here to remember the last user id between sessions.
    /// </summary>
    private static SpecialValuesData SpecialValues => LocalModel.GetOrInit<SpecialValuesData>();

    /// <summary>
    /// Unity's integer Random.Range excludes the upper bound, so MaxId itself is never generated;
    /// only a start id can be exactly MaxId.
    /// </summary>
    private static int RandomId => Random.Range(MinId, MaxId);

    private static CollectionReference IdsCollection => _firebaseFirestore.Collection("ids");
    private static DocumentReference IdsUserDocument => IdsCollection.Document("user");
    private static CollectionReference IdsUserUsedCollection => IdsUserDocument.Collection("used");
    private static CollectionReference IdsUserMapCollection => IdsUserDocument.Collection("map");
    /// <summary>
    /// Maps the auth user id to its numeric id, so the same account keeps the same number.
    /// </summary>
    private static DocumentReference IdsUserMapDocument => IdsUserMapCollection.Document(AuthUserId);

    public static void RequestNewEventId(Action<int> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(RequestNewEventId(), onSuccess, onAnyFail, onFail);
    }

    /// <summary>
    /// Starts probing from the locally saved id. The result is stored in _userId and saved locally,
    /// so the next run tries the same number first.
    /// </summary>
    public static void RequestUserId(System.Action onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      RequestUserId(SpecialValues.LastUserId, id =>
      {
        _userId = id;
        SpecialValues.LastUserId = _userId;
        LocalModel.Save(SpecialValues);
        onSuccess.Invoke();
      }, onAnyFail, onFail);
    }

    /// <summary>
    /// A free event id is one with no document in events. Nothing is written here, so the id is
    /// only reserved once UpdateEvent stores the event.
    /// </summary>
    private static async Task<int> RequestNewEventId()
    {
      return await FindNonExistDocId(EventsCollection);
    }

    private static void RequestUserId(int startId, Action<int> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(RequestUserId(startId), onSuccess, onAnyFail, onFail);
    }

    /// <summary>
    /// A signed-in user with a mapping gets the stored id. Otherwise a free id is found, written to
    /// ids/user/used to claim it, and then mapped to the user. A signed-out user only gets a free
    /// id; nothing is written, so nothing is claimed.
    /// </summary>
    private static async Task<int> RequestUserId(int startId)
    {
      if (ExistAuthUser)
      {
        var snapshot = await IdsUserMapDocument.GetSnapshotAsync(Source.Server);
      
        if (snapshot.Exists)
        {
          return snapshot.GetValue<int>("Id");
        }
        else
        {
          var id = await FindNonExistDocId(IdsUserUsedCollection, startId);
          var map = new Dictionary<string, object>
          {
            {"Id", id}
          };
          // Written before the mapping so the number counts as used even if the map write then
          // fails.
          await IdsUserUsedCollection.Document(id.ToString()).SetAsync(map);
          await IdsUserMapDocument.SetAsync(map);
          return id;
        }
      }
      else
      {
        return await FindNonExistDocId(IdsUserUsedCollection, startId);
      }
    }

    /// <summary>
    /// The default startId 0 is below MinId, so calls without a start id begin with a random one.
    /// For example, startId 40000 is tried first; if ids/user/used/40000 exists, random ids follow
    /// until a missing document is found. Each try is one server read, and the loop ends only on a
    /// free id or a thrown error.
    /// </summary>
    private static async Task<int> FindNonExistDocId(CollectionReference collection, int startId = 0)
    {
      int id = startId < MinId || startId > MaxId ? RandomId : startId;

      while (true)
      {
        var snapshot = await collection.Document(id.ToString()).GetSnapshotAsync(Source.Server);
      
        if (snapshot.Exists)
        {
          id = RandomId;
        }
        else
        {
          return id;
        }
      }
    }
    
    #endregion

    #region Avatar

    private static StorageReference StorageAccounts => _firebaseStorage.RootReference.Child("accounts");
    private static StorageReference StorageAccount => StorageAccounts.Child(AuthUserId);
    private static StorageReference StorageAvatar => StorageAccount.Child("avatar.png");

    public static void UploadAvatar(Texture2D texture, System.Action<string> onSuccess, System.Action onAnyFail = null, System.Action<ServerFailKind> onFail = null)
    {
      ProcessTask(UploadAvatar(texture), onSuccess, onAnyFail, onFail);
    }

    /// <summary>
    /// Encodes the texture as PNG, uploads it to accounts/{uid}/avatar.png, replacing the previous
    /// one, and returns its download URL as a string.
    /// </summary>
    private static async Task<string> UploadAvatar(Texture2D texture)
    {
      var data = texture.EncodeToPNG();
      await StorageAvatar.PutBytesAsync(data, ServerMetadata.ImagePng);
      var uri =  await StorageAvatar.GetDownloadUrlAsync();
      return uri.AbsoluteUri;
    }

    #endregion

    #region Time
    
    public static bool WasServerTimeReceived { get; private set; }

    /// <summary>
    /// Writes a temporary document, reads its Time field back and then deletes it. The realtime
    /// clock is sampled at once so GetServerTime can extrapolate from it. There are no callbacks;
    /// callers check WasServerTimeReceived.
    /// </summary>
    public static async void RequestServerTime()
    {
      var document = _firebaseFirestore.Collection("timestamps").Document();
      await document.SetAsync(ServerDocuments.TimeData);
      var snapshot = await document.GetSnapshotAsync(Source.Default);
      var time = snapshot.GetValue<DateTimeOffset>("Time");
      // Milliseconds divided by 1000.0 give Unix seconds with a fractional part.
      _lastServerTime = time.ToUnixTimeMilliseconds() / 1_000.0;
      _realtimeServerTimeReceived = Time.realtimeSinceStartup;
      WasServerTimeReceived = true;
      await document.DeleteAsync();
    }

    /// <summary>
    /// After a sync this is the server time plus the elapsed realtime. For example, 1000.0 received
    /// at realtime 5.0 gives 1003.5 at realtime 8.5. Before any sync it falls back to the device's
    /// UTC clock.
    /// </summary>
    public static double GetServerTime()
    {
      return WasServerTimeReceived
        ? _lastServerTime + Time.realtimeSinceStartup - _realtimeServerTimeReceived
        : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1_000.0;
    }

    /// <summary>
    /// Positive when serverTime is in the past; a serverTime of 1000.0 at current server time
    /// 1003.5 gives 3.5.
    /// </summary>
    public static float GetDeltaFromServerTime(double serverTime)
    {
      return (float)(GetServerTime() - serverTime);
    }

    #endregion
    
    #region Additional

    private static DocumentReference GetEventRelatedDocument(int eventId)
    {
      return _firebaseFirestore.Collection("eventsRelated").Document(eventId.ToString());
    }
    
    private static CollectionReference GetSharedCollection(int eventId)
    {
      return GetEventRelatedDocument(eventId).Collection("shared");
    }
    
    private static CollectionReference GetActivitiesCollection(int eventId)
    {
      return GetEventRelatedDocument(eventId).Collection("activities");
    }

    private static CollectionReference GetUsersCollection(int eventId)
    {
      return GetEventRelatedDocument(eventId).Collection("users");
    }

    private static DocumentReference GetSharedDocument(int eventId, int dataId)
    {
      return GetSharedCollection(eventId).Document(dataId.ToString());
    }
    
    private static DocumentReference GetActivityDocument(int eventId, int activityId, int dataId)
    {
      return GetDataDocument(GetActivitiesCollection(eventId), activityId, dataId);
    }
    
    private static DocumentReference GetUserDocument(int eventId, int userId, int dataId)
    {
      return GetDataDocument(GetUsersCollection(eventId), userId, dataId);
    }

    /// <summary>
    /// Activity and user data share the layout {collection}/{containerId}/data/{dataId}.
    /// </summary>
    private static DocumentReference GetDataDocument(CollectionReference collection, int containerId, int dataId)
    {
      return collection.Document(containerId.ToString()).Collection("data").Document(dataId.ToString());
    }
    
    /// <summary>
    /// A missing document gives null, which HandleResult turns into ResultIsNull.
    /// </summary>
    private static async Task<TResult> RequestData<TResult>(DocumentReference document) where TResult : class
    {
      var snapshot = await document.GetSnapshotAsync(Source.Server);
      
      if (!snapshot.Exists)
      {
        return default;
      }

      return snapshot.ConvertTo<TResult>();
    }
    
    /// <summary>
    /// The continuation runs on the Unity main thread so callbacks may use engine objects. A
    /// faulted task goes to HandleException. A completed task with a null result becomes
    /// ResultIsNull, so onSuccess only ever gets non-null values.
    /// </summary>
    private static void ProcessTask<T>(Task<T> task, Action<T> onSuccess, System.Action onAnyFail, System.Action<ServerFailKind> onFail)
    {
      task.ContinueWithOnMainThread(t =>
      {
        if (t.Exception == null)
        {
          HandleResult(t.Result, onSuccess, onAnyFail, onFail);
        }
        else
        {
          HandleException(t.Exception, onAnyFail, onFail);
        }
      });
    }
    
    /// <summary>
    /// Same routing for tasks without a result; onSuccess is optional here.
    /// </summary>
    private static async void ProcessTask(Task task, System.Action onSuccess, System.Action onAnyFail, System.Action<ServerFailKind> onFail)
    {
      await task.ContinueWithOnMainThread(t =>
      {
        if (t.Exception == null)
        {
          onSuccess?.Invoke();
        }
        else
        {
          HandleException(t.Exception, onAnyFail, onFail);
        }
      });
    }
    
    private static void HandleResult<T>(T result, Action<T> onSuccess, System.Action onAnyFail, System.Action<ServerFailKind> onFail)
    {
      if (result != null)
      {
        onSuccess?.Invoke(result);
      }
      else
      {
        DispatchFail(ServerFailKind.ResultIsNull, onAnyFail, onFail);
      }
    }
    
    /// <summary>
    /// The innermost exception is checked against the cases in order, and the first match wins.
    /// Firestore and Storage codes are tested before the generic Firebase codes. Anything unmatched
    /// becomes Unknown.
    /// </summary>
    private static void HandleException(AggregateException e, System.Action onAnyFail, System.Action<ServerFailKind> onFail)
    {
      var baseException = ExceptionUtil.GetBaseException(e);
  
      ServerFailKind kind;

      switch (baseException)
      {
        case FirestoreException { ErrorCode: FirestoreError.Unavailable }:
          kind = ServerFailKind.Unavailable;
          break;
        case FirestoreException { ErrorCode: FirestoreError.PermissionDenied }:
        case StorageException { ErrorCode: -13021 }:
          kind = ServerFailKind.PermissionDenied;
          break;

        case FirebaseException { ErrorCode: 1 }:
        case StorageException { ErrorCode: -13040 }:
        case StorageException { ErrorCode: -13030 }:
          kind = ServerFailKind.Unavailable;
          break;
        case FirebaseException { ErrorCode: 11 }:
          kind = ServerFailKind.InvalidEmail;
          break;
        case FirebaseException { ErrorCode: 14 }:
          kind = ServerFailKind.UserNotFound;
          break;
        case FirebaseException { ErrorCode: 8 }:
          kind = ServerFailKind.EmailAlreadyInUse;
          break;
        case FirebaseException { ErrorCode: 9 }:
          kind = ServerFailKind.RequiresRecentLogin;
          break;
        case FirebaseException { ErrorCode: 12 }:
          kind = ServerFailKind.WrongPassword;
          break;
        
        default:
          kind = ServerFailKind.Unknown;
          break;
      }

      DispatchFail(kind, onAnyFail, onFail);
    }

    /// <summary>
    /// onAnyFail always runs before onFail, so a fallback in onAnyFail starts before the caller is
    /// told the fail kind.
    /// </summary>
    private static void DispatchFail(ServerFailKind kind, System.Action onAnyFail, System.Action<ServerFailKind> onFail)
    {
      onAnyFail?.Invoke();
      onFail?.Invoke(kind);
    }
    
    #endregion
  }
}
