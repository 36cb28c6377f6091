// Stand-in for PlayFab's Unity SDK and its sign-in and player-data service, which is not served here: the
// client calls that the scripts in src/ make, answered in memory. Callbacks are called before a call returns.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        /// <summary>
        /// Here the report is only the message; PlayFab's report also names the API and appends any
        /// error details.
        /// </summary>
        public string GenerateErrorReport()
        {
            return ErrorMessage;
        }
    }

    public static class PlayFabClientAPI
    {
        private class Account
        {
            public string Email, Password;
            public Dictionary<string, string> Data = new Dictionary<string, string>();
        }

        private static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private static Account player;

        private static PlayFabError Error(string message)
        {
            return new PlayFabError { ErrorMessage = message };
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (string.IsNullOrEmpty(request.Username) || string.IsNullOrEmpty(request.Email))
            {
                errorCallback(Error("RegisterPlayFabUser: a username and an email are required"));
            }
            else if (accounts.ContainsKey(request.Username))
            {
                errorCallback(Error("RegisterPlayFabUser: the username " + request.Username + " is taken"));
            }
            else
            {
                accounts[request.Username] = new Account { Email = request.Email, Password = request.Password };
                resultCallback(new RegisterPlayFabUserResult());
            }
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Account account;
            if (request.Username != null && accounts.TryGetValue(request.Username, out account) && account.Password == request.Password)
            {
                player = account;
                resultCallback(new LoginResult());
            }
            else
            {
                errorCallback(Error("LoginWithPlayFab: wrong username or password"));
            }
        }

        // Drops the session, as when it ends on the server: the calls after it fail until the next login.
        public static void ForgetAllCredentials()
        {
            player = null;
        }

        /// <summary>
        /// The request is ignored and all of the player's keys come back; PlayFab's request can
        /// name the keys wanted or another player's id.
        /// </summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (player == null)
            {
                errorCallback(Error("GetUserData: nobody is logged in"));
                return;
            }
            var result = new GetUserDataResult { Data = new Dictionary<string, UserDataRecord>() };
            foreach (var record in player.Data)
            {
                result.Data[record.Key] = new UserDataRecord { Value = record.Value };
            }
            resultCallback(result);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (player == null)
            {
                errorCallback(Error("UpdateUserData: nobody is logged in"));
                return;
            }
            foreach (var record in request.Data)
            {
                player.Data[record.Key] = record.Value;
            }
            resultCallback(new UpdateUserDataResult());
        }
    }
}

namespace PlayFab.ClientModels
{
    public class RegisterPlayFabUserRequest
    {
        public string Email, Password, Username;
    }

    public class RegisterPlayFabUserResult
    {
    }

    public class LoginWithPlayFabRequest
    {
        public string Username, Password;
    }

    public class LoginResult
    {
    }

    public class GetUserDataRequest
    {
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }
}
