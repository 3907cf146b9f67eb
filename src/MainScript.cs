/*
 * Runs the client session from connecting through login, game rounds and logout. Start sets up the
 * Connection, Controller and other components, then Connect opens the socket; OnConnectOrError
 * retries until it succeeds, and OnConnection then restores a saved login and starts the
 * one-second Timer. Handlers such as SetSettings, SetState, SetRanking and OnLoginResponse take
 * parsed server data, update shared fields like currentUser, currentGameState and
 * currentStateTime, and drive the Controller's screens. Requests that need a reply go through
 * Transactions.NewTransaction with a callback that gets the request and response together. Actions
 * queued with ExecuteOnMainThread run from Update, so disconnect callbacks start coroutines on
 * Unity's main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using UnityEngine;
using UnityEngine.UI;

public class MainScript : MonoBehaviour
{
    [Header("Dane o obecnie zalogowanym użytkowniku")]
    public User             currentUser;
    
    [Header("Dane o stanie gry")]
    public GameState        currentGameState;
    /// <summary>
    /// Full length in seconds of the current game state, set by SetState from warmupTime, gameTime
    /// or resultTime.
    /// </summary>
    public int              initialTime;
    /// <summary>
    /// Seconds left in the current state, counted down by Timer; it goes negative when the next
    /// state change is late.
    /// </summary>
    public int              currentStateTime;
    public int              warmupTime;
    public int              gameTime;
    public int              resultTime;
    public Connection       connection;
    public Controller       controller;
    public GameScript       gameScript;
    public Advertisements   advertisementsScript;
    public Updater          updater;
    public FacebookScript   facebookScript;

    [SerializeField]
    private BackgroundGyroscope backgroundGyroscopeScript; 

    public float                currentBalance;
    public RankingIn            ranking;
    public int                  gameId;
    /// <summary>
    /// Packet id of the running game, kept so EnterGameScreen can join a game that started before
    /// the player opened the screen.
    /// </summary>
    int                         currentGamePackageId;
    /// <summary>
    /// True only between EnterGameScreen and ExitGameScreen; Timer, SetState and the reconnect
    /// logic act on the game screen only while it is set.
    /// </summary>
    private bool                isOnGameScreen;
    /// <summary>
    /// Set at the end of Start so OnApplicationPause does nothing on a resume that comes before
    /// setup has finished.
    /// </summary>
    bool                        initialized = false;
    private Transactions        transactions;
    private string[]            messagesOfTheDay;

    Coroutine           timer;
    private bool        isTimerRunning;

    [Header("Zmienne logowania")]
    public float loginTimeout = 500000.0f;
    
    /// <summary>
    /// Filled by ExecuteOnMainThread and drained each frame by Update.
    /// </summary>
    public Queue<Action> mainThreadQueue = new Queue<Action>();

    /// <summary>
    /// Index of the current user in the last ranking's data, or -1 when the user is not listed.
    /// </summary>
    private int currentPosition = -1;

    public void Start() 
    {
        // Connection and Controller must be initialized before Connect below, which uses both.
        connection = GetComponent<Connection>();
        controller = GetComponent<Controller>();
        connection.Initialize(this);
        controller.Initialize(this);
        backgroundGyroscopeScript.Initialize();

        if(!Config.isAdFree) {
            advertisementsScript.Initialize(this);
        }
        
        gameScript.Initialize();
        transactions = new Transactions();
        // Connect shows the welcome canvas and starts the connect-or-retry loop; the login itself
        // happens later in OnConnection via ReadSettings.
        Connect();
        facebookScript.Initialize(this);
        controller.loginScreenController.SetVersion(Application.version);
        initialized = true;
    }
    
    internal void OnMessageOfTheDay(MessageOfTheDay messageOfTheDay)
    {
        if(messageOfTheDay.messages != messagesOfTheDay)
        {
            controller.UpdateMessagesOfTheDay(messageOfTheDay.messages);
            messagesOfTheDay = messageOfTheDay.messages;
        }
    }

    public void Update() {
        MainThreadDispatcher();
    }

    private void MainThreadDispatcher() { //set all code in the 'main loop' to execute on Unity's main thread while Update() calls our main-thread-bound callbacks
        // Loops until the queue is empty, so an action queued while another runs still executes in
        // the same frame.
        while(mainThreadQueue.Count > 0) {
            mainThreadQueue.Dequeue().Invoke();
        }
    }

    private void ExecuteOnMainThread(Action action) {
        mainThreadQueue.Enqueue(action);
    }

    /// <summary>
    /// Pausing leaves a pending game for the main menu. On resume the client drops queued messages
    /// and either asks the server for the current state or, if the socket is down, goes through the
    /// full Connect path again.
    /// </summary>
    public void OnApplicationPause(bool pause) {
        if(pause) {
            if(gameScript.isGamePending){
                ExitGameScreen(true);
            }
        }
        
        if(initialized) { //only when initialized, there is no need to happen otherwise
            if(!pause) {
                connection.ClearMessages();
                if(connection.IsConnected()) {
                    connection.send.AskForState();
                } else {
                    Connect();
                }
            }
        }
    }

    public void Connect() {
        controller.ShowWelcomeCanvas();
        connection.Connect();
        StartCoroutine(OnConnectOrError());
    }

    /// <summary>
    /// Waits for either a live socket or a socket error. On error it leaves the game screen,
    /// reconnects and starts a fresh copy of itself, ending this one, so attempts repeat with no
    /// delay until one succeeds.
    /// </summary>
    private IEnumerator OnConnectOrError()
    {
        yield return new WaitUntil(() => connection.IsConnected() || connection.webSocket.error != null);
        if(connection.webSocket.error != null) {
            if(isOnGameScreen) {
                ExitGameScreen(true);
            }
            connection.Connect();
            StartCoroutine(OnConnectOrError());
        }
        else {
            OnConnection();
        }
    }

    /// <summary>
    /// Runs after each successful connection, including reconnects from OnConnectionLost, so the
    /// saved login is replayed and the update check repeats each time.
    /// </summary>
    public void OnConnection() {
        ReadSettings();

        // Stopping the previous Timer first keeps a single countdown running; two would each
        // decrement currentStateTime every second.
        if(timer != null) {
            StopCoroutine(timer);
        }
        timer = StartCoroutine(Timer());
        
        updater.CheckForUpdates();

        // The disconnect callback only queues work, so OnConnectionLost is started from Update on
        // the main thread.
        connection.AddOnDisconnectListener(() => {
            ExecuteOnMainThread(() => {
                StartCoroutine(OnConnectionLost());
            });
        });
    }

    /// <summary>
    /// Shows the reconnect message, forces a fresh socket, then loops: wait Config.reconnectOffset
    /// seconds, wait for a connection or an error, and reconnect again if still down. Once
    /// connected it hides the loading screen and calls OnConnection to log in again and restart the
    /// timer.
    /// </summary>
    private IEnumerator OnConnectionLost() {
        if(isOnGameScreen) {
            ExitGameScreen(true);
        }

        controller.loadingScreenController.Show("Attempting to reconnect.");
        controller.loadingScreenController.EnableWifiAnimation();

        connection.RemoveOnDisconnectListener(() => {
            ExecuteOnMainThread(() => {
                StartCoroutine(OnConnectionLost());
            });
        });

        connection.Disconnect();
        connection.Connect();
        yield return new WaitForSeconds(Config.reconnectOffset);

        while(!connection.IsConnected()) {
            yield return new WaitForSeconds(Config.reconnectOffset);
            yield return new WaitUntil(() => connection.webSocket.error != null || connection.IsConnected());
            if(!connection.IsConnected()) {
                connection.Disconnect();
                connection.Connect();
            }
        }
        controller.loadingScreenController.Hide();
        OnConnection();
    }

    /// <summary>
    /// Ticks once per second. The GUI shows only positive values; after the state should have
    /// ended, at -5 the cached ranking is cleared and the state is requested again, and below -6
    /// the connection is treated as lost. Example: initialTime 60 with state.time 0 gives 60, which
    /// reaches -5 after 65 ticks if no new state has arrived.
    /// </summary>
    private IEnumerator Timer() {
        isTimerRunning = true;
        while(isTimerRunning) {
            if(isOnGameScreen && currentStateTime > 0) {
                controller.SetGUItimer(currentStateTime);
            }
            currentStateTime--;

            if(currentStateTime == -5 && isOnGameScreen) {
                ranking = null;
                connection.send.AskForState();
            }

            if(currentStateTime < -6 && isOnGameScreen) {
                StartCoroutine(OnConnectionLost());
            }
            yield return new WaitForSeconds(1);
        }
    }
    
    /// <summary>
    /// The three durations must be set here before SetState uses them to compute initialTime.
    /// </summary>
    public void SetSettings(Settings settings) {
        warmupTime = settings.warmupTime;
        gameTime = settings.gameTime;
        resultTime = settings.resultTime;
        currentUser.SetSettings(settings);
       
        // LOGOWANIE Z FACEBOOKA
        if (settings.fb_connected && facebookScript.IsInitializedAndLoggedIn())
        {
            // A Facebook-linked account with no stored names gets first name, last name and email
            // from Facebook; these are copied into currentUser and sent to the server with the
            // Facebook flags set to "1", the email flag only when an email came back.
            if (settings.fname == null || settings.lname == null)
            {
                ShowLoadingScreen("Filling up your profile...");
         
                facebookScript.AskForFields("public_profile,email", "first_name,last_name,email", (output) => {
                    string fname = output["first_name"].ToString();
                    string lname = output["last_name"].ToString();
                    string email = "";
                    if(output.ContainsKey("email")) {
                        email = output["email"].ToString();
                    }

                    currentUser.firstName = fname;
                    currentUser.lastName = lname;
                    currentUser.email = email;

                    currentUser.firstNameFromFacebook = true;
                    currentUser.lastNameFromFacebook = true;
                    currentUser.emailFromFacebook = true;

                    connection.send.LoginDatachange(string.Empty, email, fname, lname, string.Empty, "1", "1", email == string.Empty ? string.Empty : "1");
                    HideLoadingScreen();
                }, () => 
                {
                    HideLoadingScreen();
                });
            }
        }

        if(!Config.isAdFree) 
        {
            // A rewarded ad watched less than Config.rewardedAdResetHours ago re-applies its
            // balance bonus to the freshly loaded settings.
            if (advertisementsScript.TimeFromRewarderAdWatch().TotalHours < Config.rewardedAdResetHours)
            {

                currentUser.AddBalanceForAd();
            }
        }
        controller.optionsScreenController.SetStartingValueText(settings.balance);
        controller.optionsScreenController.RefreshResendButton();
    }

    public Transactions GetTransactions() {
        return transactions;
    }

    /// <summary>
    /// Records the state and works out how long it has left. Example: warmupTime 30, resultTime 10
    /// and a result state with state.time 4 give initialTime 40 and currentStateTime 36.
    /// </summary>
    public void SetState(CurrentState state) {
        currentGameState = state.state;
        gameId = state.game_id;
        currentGamePackageId = state.packet_id;

        switch (currentGameState) {
            case GameState.game:
                initialTime = gameTime;
                // Off the game screen the game is not started here; EnterGameScreen joins it later
                // using the recorded packet id and elapsed time.
                if (isOnGameScreen) {
                    gameScript.OnGameStart(state.packet_id, state.time);
                }
                break;
            case GameState.warmup:
                initialTime = warmupTime;
                if (isOnGameScreen) {
                    Ranking();
                }
                break;
            case GameState.result:
                initialTime = warmupTime + resultTime;
                // A pending game is ended whether or not the game screen is open.
                if(gameScript.isGamePending) {
                    gameScript.OnGameEnd();
                }
                break;
        }

        currentStateTime = initialTime - state.time;
        controller.SetGUItimer(currentStateTime);
        if (!isTimerRunning) {
            StartCoroutine(Timer());
        }
    }
    
    /// <summary>
    /// Needs both a saved username and a session id; a non-empty saved Facebook id takes precedence
    /// over the plain session login. Without saved credentials the login-select screen is shown.
    /// </summary>
    public void ReadSettings() {
        if(PlayerPrefs.HasKey("username") && PlayerPrefs.HasKey("sessionId")) {
            if(PlayerPrefs.HasKey("facebookId") && PlayerPrefs.GetString("facebookId").Length > 0) {
                LoginByFacebookIdMd5(PlayerPrefs.GetString("facebookId"));
            } else {
                LoginBySessionId(PlayerPrefs.GetString("username"), PlayerPrefs.GetString("sessionId"));
            }
        } else {
            controller.loginSelectScreenController.Show();
        }
    }

    public void ExitGameScreen(bool goToMainMenu = true) {
        gameScript.EndGame();
        isOnGameScreen = false;
        controller.HideGameCanvas();
        if (goToMainMenu) {
            controller.menuScreenController.Show(currentUser.isTrialUser);
        }
    }

    /// <summary>
    /// Ends any pending game before Logout clears the user and stored credentials.
    /// </summary>
    public void Kick(Kick kick) {
        if(gameScript.isGamePending) {
            gameScript.EndGame();
        }
        Logout();
    }

    public void Exit() {
        connection.RemoveOnDisconnectListener(() => {
            ExecuteOnMainThread(() => {
                StartCoroutine(OnConnectionLost());
            });
        });
        connection.Disconnect();
        Application.Quit();
    }

    /// <summary>
    /// When a game is running, the seconds already played are initialTime - currentStateTime.
    /// Example: 60 - 45 starts the game 15 seconds in.
    /// </summary>
    public void EnterGameScreen() {
        controller.ShowGameCanvas();
        isOnGameScreen = true;
        if(currentGameState == GameState.game) {
            gameScript.OnGameStart(currentGamePackageId, initialTime - currentStateTime);
        }
        else {
            Ranking();
            if(ranking == null)
            {
                connection.send.Ranking();
            }
        }
    }

    /// <summary>
    /// Requests a fresh ranking and picks the screen by state: the ranking screen during warmup,
    /// the result screen otherwise, with a flag for a profile that still has missing data.
    /// </summary>
    public void Ranking() {
        connection.send.Ranking();
        if(currentGameState == GameState.warmup) {
            controller.rankingScreenController.Show(currentUser.isTrialUser);
        }
        else {
            controller.resultScreenController.Show(currentUser.isTrialUser, !currentUser.IsAllDataFilled());
        }
    }

    public void Options() {
        if(isOnGameScreen) {
            ExitGameScreen(false);
        }
        controller.optionsScreenController.Show(currentUser);
    }

    /// <summary>
    /// The data change is sent through a transaction so a reply with code 1 can report a taken
    /// email. The phone code is sent separately, and goBack returns to the menu at once without
    /// waiting for either reply.
    /// </summary>
    public void SaveOptions(string phone, string firstName, string lastName, string email, string phoneCode, bool goBack) {
        transactions.NewTransaction<DataChangeMessage>(connection.send.LoginDatachange(phone, email, firstName, lastName, string.Empty, string.Empty, string.Empty, string.Empty), (transaction) => {
            if (transaction.GetResponseMessage<DataChangeResponse>().code == 1) {
                controller.popupWindow.Initialize("Invalid email.", "Sorry, email is already in use.", true, false, false, true, null, null, null).Open();
            }
        });

        if(phoneCode != string.Empty) {
            connection.send.ConfirmCode(phoneCode);
        }
        if(goBack) {
            controller.menuScreenController.Show(currentUser.isTrialUser);
        }
    }

    public void ResendPhoneConfirmationCode() {
        connection.send.ConfirmPhoneRequirement();
    }

    /// <summary>
    /// Saves the email first and asks for the confirmation email only after the server accepts it;
    /// on code 1 the email field is cleared and unlocked for a new entry.
    /// </summary>
    public void ResendEmailConfirmation(string email) {
        transactions.NewTransaction<DataChangeMessage>(connection.send.LoginDatachange(string.Empty, email, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty), (transaction) => {
            if (transaction.GetResponseMessage<DataChangeResponse>().code == 1) {
                controller.popupWindow.Initialize("Invalid email.", "Sorry, email is already in use.", true, false, false, true, null, null, null).Open();
                controller.optionsScreenController.emailInputField.text = string.Empty;
                controller.optionsScreenController.UnlockEmailResendButton();
                controller.optionsScreenController.MakeEmailInputFieldInteractible();
            } else {
                connection.send.ConfirmEmailRequirement();
            }
        });
    }

    public void RemoveBalanceForAd() {
        currentUser.RemoveBalanceForAd();
    }

    /// <summary>
    /// Sends the Facebook names, email and Facebook id as one data change; code 1 means this
    /// Facebook account is already tied to another game account. The menu is shown right after
    /// sending, without waiting for the reply.
    /// </summary>
    public void ConnectWithFacebook() {
        ShowLoadingScreen("Connecting your profile with facebook...");
        facebookScript.AskForFields("public_profile,email", "first_name,last_name,email", (output) => {
            string fname = output["first_name"].ToString();
            string lname = output["last_name"].ToString();
            string email = output.ContainsKey("email") ? output["email"].ToString() : string.Empty;

            transactions.NewTransaction<DataChangeMessage>(connection.send.LoginDatachange(string.Empty, email, fname, lname, facebookScript.GetFacebookId(), "1", "1", email == string.Empty ? string.Empty : "1"), (transaction) => {
                if (transaction.GetResponseMessage<DataChangeResponse>().code == 1) {
                    controller.popupWindow.Initialize("Invalid facebook account.", "Sorry, you can have only one FX game account connected to each facebook account.", true, false, false, true, null, null, null).Open();
                }
            });
            controller.menuScreenController.Show(false);
        }, () => 
        {
            HideLoadingScreen();
        });
    }

    /// <summary>
    /// Saving to PlayerPrefs makes LocalizationController.Start pick this locale on the next
    /// launch.
    /// </summary>
    public void SetLanguage(string localeName) {
        PlayerPrefs.SetString("locale", localeName);
        Utils.SetLocale(localeName);
        controller.localizationController.UpdateLanguage();
    }

    /// <summary>
    /// Each of these three setters sends only its own field with its own Facebook flag set to "1",
    /// then passes the value to the caller's callback.
    /// </summary>
    public void SetEmailFromFacebook(Action<string> callback) {
        SetFieldFromFacebook("email", "email", (email) => {
            connection.send.LoginDatachange(string.Empty, email, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "1");
            callback(email);
        });
    }

    public void SetFirstNameFromFacebook(Action<string> callback) {
        SetFieldFromFacebook("public_profile", "first_name", (firstName) => {  
            connection.send.LoginDatachange(string.Empty, string.Empty, firstName, string.Empty, string.Empty, "1", string.Empty, string.Empty);
            callback(firstName);
        });
    }

    public void SetLastNameFromFacebook(Action<string> callback) {
        SetFieldFromFacebook("public_profile", "last_name", (lastName) => {  
            connection.send.LoginDatachange(string.Empty, string.Empty, string.Empty, lastName, string.Empty, string.Empty, "1", string.Empty);
            callback(lastName);
        });
    }

    /// <summary>
    /// On failure only the loading screen is hidden; the callback is not called.
    /// </summary>
    private void SetFieldFromFacebook(string permission, string fieldName, Action<string> callback) {
         facebookScript.AskForFields(permission, fieldName, (output) => { 
            callback(output[fieldName].ToString());
        }, () => 
        {
            HideLoadingScreen();
        });
    }

    /// <summary>
    /// Scans every row and keeps the last match. A trial user also matches with a "guest_" prefix,
    /// so username 12345678 matches the row guest_12345678.
    /// </summary>
    public void SetRanking(RankingIn ranking) {
        currentPosition = -1;
        for (int i = 0; i < ranking.data.Length; i++) {
            if (ranking.data[i].user == currentUser.username || (currentUser.isTrialUser && ranking.data[i].user == ("guest_" + currentUser.username))) {
                currentPosition = i;
            }
        }

        this.ranking = ranking;

        if (isOnGameScreen && (currentGameState == GameState.warmup)) {
            controller.rankingScreenController.Show(currentUser.isTrialUser);
        }
        controller.rankingScreenController.UpdateRanking(ranking, currentPosition);
    }

    public RankingIn GetRanking() {
        return ranking;
    }

    /// <summary>
    /// URL-escaping as UTF-8 lets spaces and non-ASCII text travel in the message; RecieveMessage
    /// undoes it with the same encoding.
    /// </summary>
    public void SendMessage(string message) {
        connection.send.Message(WWW.EscapeURL(message, System.Text.Encoding.UTF8));
    }
    
    public void RecieveMessages(MessageIn messages) {
        // Walks the array from the last element back, so the last message in it reaches the chat
        // first.
        for (int i = messages.messages.Length-1; i >= 0; i--) {
            RecieveMessage(messages.messages[i]);
        }
    }

    public void RecieveMessage(MessageIn.Message message) {
        controller.rankingScreenController.AddToChat(message.from + ": " + WWW.UnEscapeURL(message.message, System.Text.Encoding.UTF8));
    }

    /// <summary>
    /// The password goes only into Utils.GenerateSessionID; the login request carries the resulting
    /// session id.
    /// </summary>
    public void Login(string username, string password, bool isTrialUser = false) {
        string sessionId = Utils.GenerateSessionID(username, password);
        LoginBySessionId(username, sessionId, string.Empty, isTrialUser);
    }

    /// <summary>
    /// The saved value is the Facebook id that SaveLoginSettings stored from an earlier login
    /// request, so it is sent unchanged as both session id and Facebook id.
    /// </summary>
    public void LoginByFacebookIdMd5(string facebookId) {
        LoginBySessionId(PlayerPrefs.GetString("username"), facebookId, facebookId);
    }

    public void ShowFacebookLogin() {
        ShowLoadingScreen("Waiting for facebook data...");
        facebookScript.AskForFields("public_profile,email", "name", (dictionary) => {
            FacebookAccess(facebookScript.GetFacebookId(), dictionary);
            HideLoadingScreen();
        }, () =>
        {
            HideLoadingScreen();
        });
    }

    public void LoginBySessionId(string username, string sessionId, string facebookId = "", bool isTrialUser = false) {
        ShowLoadingScreen("Signing in...");
        transactions.NewTransaction<LoginMessage>(connection.send.Login(username, sessionId, facebookId, isTrialUser), OnLoginResponse);
    }

    /// <summary>
    /// The Facebook name becomes a suggested username: each character outside U+001F–U+007F and
    /// each run of whitespace turns into "_", so "A B" becomes "A_B". A login with the hashed
    /// Facebook id that returns "1" means an account exists; otherwise the register screen opens
    /// with that name and the raw id.
    /// </summary>
    public void FacebookAccess(string facebookId, IDictionary<string, object> dictionary) {
        string facebookName = dictionary["name"].ToString();
        facebookName = System.Text.RegularExpressions.Regex.Replace(facebookName, @"([^\u001F-\u007F])|(\s+)", "_");
        
        transactions.NewTransaction<LoginMessage>(connection.send.Login(string.Empty, Utils.MD5Cipher(facebookId), Utils.MD5Cipher(facebookId), false), (transaction) => {
            if (transaction.GetResponseMessage<LoginResponse>().data == "1") {
                LoginByFacebookId(transaction, facebookId);
            } else {
                controller.registerScreenController.Show(facebookName, facebookId);
            }
        });
    }

    /// <summary>
    /// Rewrites the stored request with the server's username and the hashed id, so OnLoginResponse
    /// creates the user and saves credentials under the real account name.
    /// </summary>
    public void LoginByFacebookId(Transaction transaction, string facebookId) {
        string username = transaction.GetResponseMessage<LoginResponse>().username;
        transaction.GetMessage<LoginMessage>().login = username;
        transaction.GetMessage<LoginMessage>().sessionId = Utils.MD5Cipher(facebookId);
        OnLoginResponse(transaction);
    }

    /// <summary>
    /// On success the user object is rebuilt, the connection is told the identity, and credentials
    /// are saved only for non-trial users. On failure all PlayerPrefs are wiped, the locale choice
    /// included, so ReadSettings will not retry the bad credentials.
    /// </summary>
    public void OnLoginResponse(Transaction transaction) {
        LoginMessage request = transaction.GetMessage<LoginMessage>();
        LoginResponse response = transaction.GetResponseMessage<LoginResponse>();

        bool isTrialUser = request.isTrial;
        if (response.data == "1") {
            controller.loginScreenController.ClearAllLoginFields();
            controller.menuScreenController.Show(isTrialUser);
            currentUser = new User(request.login, isTrialUser);

            connection.send.SetUsernameAndSessionId(currentUser.username, request.sessionId);
            if (!currentUser.isTrialUser) {
                SaveLoginSettings(request.login, request.sessionId, request.facebookUserId);
            }
        } else {
            PlayerPrefs.DeleteAll();
            controller.loginScreenController.ClearPasswordField();
            controller.loginScreenController.Show();
            
            controller.loginScreenController.ShowPasswordMissmatch();
            HideLoadingScreen();
            Debug.Log("Wrong login or password");
        }
    }

    public void SaveLoginSettings(string username, string sessionId, string facebookId) {
        PlayerPrefs.SetString("username", username);
        PlayerPrefs.SetString("sessionId", sessionId);
        // A null Facebook id leaves any earlier saved value in place.
        if(facebookId != null) {
            PlayerPrefs.SetString("facebookId", facebookId);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Guests get eight random digits, an empty password and the trial flag.
    /// </summary>
    public void LoginAsGuest() {
        string login = GetRandomLogin(8, "0123456789");
        Login(login, string.Empty, true);
    }

    /// <summary>
    /// Builds the string by prepending one random sign per step; signs must be non-empty because
    /// chars[x] indexes into it. Range's upper bound is exclusive, so every sign can be chosen.
    /// </summary>
    public string GetRandomLogin(int length, string signs) {
        char[] chars = signs.ToCharArray();
        string output = string.Empty;
        for (int i = 0; i < length; i++) {
            var x = UnityEngine.Random.Range(0, chars.Length);
            output = chars[x] + output;
        }
        return output;
    }

    /// <summary>
    /// Clears the user and chat, removes the identity from the connection, reconnects and wipes
    /// PlayerPrefs before returning to the login-select screen.
    /// </summary>
    public void Logout() {
        currentUser = null;
        controller.rankingScreenController.ClearChat();
        connection.send.UnSetUsernameAndSessionId();

        connection.RemoveOnDisconnectListener(() => {
            ExecuteOnMainThread(() => {
                StartCoroutine(OnConnectionLost());
            });
        });

        connection.Reconnect();
        PlayerPrefs.DeleteAll();
        controller.loginSelectScreenController.Show();
    }

    /// <summary>
    /// A trial user's game id and profit are stored first, so RegisterConfirm can send that score
    /// with the new account.
    /// </summary>
    public void Register() {
        if (currentUser != null && currentUser.isTrialUser) {
            ExitGameScreen(false);
            currentUser.SaveTrialUserScore(gameId, gameScript.profit);
            controller.registerScreenController.Show(string.Empty, null);
        } else {
            controller.registerScreenController.Show(string.Empty, null);
        }
    }

    public void RegisterConfirm(string username, string password, bool agreementP, bool agreementM, bool agreementR, string facebookUserId) {
        ShowLoadingScreen("Creating account...");

        // A Facebook registration with no typed password uses the Facebook user id as the
        // password.
        password = (password == string.Empty && facebookUserId != null) ? facebookUserId : password;
        transactions.NewTransaction<RegisterMessage>(connection.send.Register(username, password, agreementP, agreementM, agreementR, currentUser == null ? 0 : currentUser.trialUserLastGameId, currentUser == null ? 0f : currentUser.trialUserLastScore, facebookUserId), OnRegisterResponse);
    }

    /// <summary>
    /// Code 0 logs in with the account id and session id from the request; codes 1 and 2 hide the
    /// loading screen, and 2 also marks the login as taken.
    /// </summary>
    public void OnRegisterResponse(Transaction transaction) {
        RegisterResponse response = transaction.GetResponseMessage<RegisterResponse>();
        RegisterMessage request = transaction.GetMessage<RegisterMessage>();

        if (response.code == 0) {
            LoginBySessionId(request.accountId, request.sessionId);

        } else if (response.code == 1) {
            Debug.Log("Unknown Error");
            HideLoadingScreen();
        } else if(response.code == 2) {
            Debug.Log("Login already taken");
            HideLoadingScreen();
            controller.registerScreenController.SetLoginTaken();
        }
    }

    public void ShowLoadingScreen(string actionText) {
        controller.loadingScreenController.Show(actionText);
    }

    public void HideLoadingScreen() {
        controller.loadingScreenController.Hide();
    }
}
