// Stand-in for the PlayFab game server and sign-in service (PlayFab, PlayFab.ClientModels), in memory
// for the run: accounts, user data, statistics and leaderboard, inventory, receipt validation and the
// title data of catalog.json. Each call answers through its callbacks before it returns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine.Purchasing;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public enum PlayFabErrorCode { AccountNotFound, AccountBanned, InvalidUsernameOrPassword, UsernameNotAvailable, NotAuthenticated, InvalidReceipt }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        class Account
        {
            public string Id, Name, Password;
            public DateTime Created = DateTime.Now;
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public List<ItemInstance> Items = new List<ItemInstance>();
        }

        static List<Account> accounts = new List<Account>();
        static Account player;

        internal static void Reset()
        {
            accounts.Clear();
            player = null;
        }

        static PlayFabError Error(PlayFabErrorCode code, string message) => new PlayFabError { Error = code, ErrorMessage = message };

        // Answers for the signed-in player; nobody signed in: NotAuthenticated.
        static void Answer<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<Account, T> answer)
        {
            // When nobody is signed in, the error callback gets NotAuthenticated here, whereas the
            // Unity SDK throws a PlayFabException before sending.
            if (player == null)
                errorCallback(Error(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method"));
            else
                resultCallback(answer(player));
        }

        /// <summary>
        /// Neither RequireBothUsernameAndEmail nor the lengths of name and password are checked,
        /// whereas the service requires an email unless that flag is false and rejects names and
        /// passwords that are too short.
        /// </summary>
        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (accounts.Any(account => account.Name == request.Username))
            {
                errorCallback(Error(PlayFabErrorCode.UsernameNotAvailable, "Username not available"));
                return;
            }
            accounts.Add(new Account { Id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpper(), Name = request.Username, Password = request.Password });
            resultCallback(new RegisterPlayFabUserResult());
        }

        /// <summary>
        /// The request's TitleId is never checked, unlike the SDK, which throws when no title id is
        /// set.
        /// </summary>
        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Account account = accounts.FirstOrDefault(known => known.Name == request.Username);
            if (account == null)
                errorCallback(Error(PlayFabErrorCode.AccountNotFound, "User not found"));
            else if (account.Password != request.Password)
                errorCallback(Error(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password"));
            else
            {
                player = account;
                resultCallback(new LoginResult { PlayFabId = account.Id });
            }
        }

        /// <summary>
        /// The request's PlayFabId and Username are ignored, and the signed-in account is always
        /// described, whereas the service looks up the named account.
        /// </summary>
        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Answer(resultCallback, errorCallback, account => new GetAccountInfoResult { AccountInfo = new UserAccountInfo { Username = account.Name, Created = account.Created } });

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Answer(resultCallback, errorCallback, account =>
            {
                foreach (var pair in request.Data)
                    account.Data[pair.Key] = pair.Value;
                return new UpdateUserDataResult();
            });

        /// <summary>
        /// PlayFabId is ignored, so another player's data is never returned, unlike the service.
        /// </summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Answer(resultCallback, errorCallback, account => new GetUserDataResult { Data = account.Data.ToDictionary(pair => pair.Key, pair => new UserDataRecord { Value = pair.Value }) });

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Answer(resultCallback, errorCallback, account =>
            {
                foreach (StatisticUpdate update in request.Statistics)
                    account.Statistics[update.StatisticName] = update.Value;
                return new UpdatePlayerStatisticsResult();
            });

        // The players that have the statistic, highest first, at most 10.
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Answer(resultCallback, errorCallback, account => new GetLeaderboardResult
            {
                Leaderboard = accounts.Where(known => known.Statistics.ContainsKey(request.StatisticName))
                    .OrderByDescending(known => known.Statistics[request.StatisticName]).Take(10)
                    .Select((known, index) => new PlayerLeaderboardEntry { Position = index, DisplayName = known.Name, StatValue = known.Statistics[request.StatisticName] })
                    .ToList()
            });

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Answer(resultCallback, errorCallback, account => new GetUserInventoryResult { Inventory = account.Items.ToList() });

        // Accepts only a receipt that the store stand-in issued, and grants its product.
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (player != null && !(UnityPurchasing.Receipts.TryGetValue(request.ReceiptJson, out string signature) && signature == request.Signature))
            {
                errorCallback(Error(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid"));
                return;
            }
            Answer(resultCallback, errorCallback, account =>
            {
                string id = JsonDocument.Parse(request.ReceiptJson).RootElement.GetProperty("productId").GetString();
                account.Items.Add(new ItemInstance { ItemId = id, DisplayName = StubData.Read().Catalog[id].DisplayName, PurchaseDate = DateTime.Now });
                return new ValidateGooglePlayPurchaseResult();
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Answer(resultCallback, errorCallback, account =>
            {
                Dictionary<string, string> titleData = StubData.Read().TitleData;
                return new GetTitleDataResult { Data = request.Keys.Where(titleData.ContainsKey).ToDictionary(key => key, key => titleData[key]) };
            });
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithPlayFabRequest { public string TitleId, Password, Username; }

    public class LoginResult { public string PlayFabId; }

    public class RegisterPlayFabUserRequest
    {
        public string TitleId, Password, Username;
        public bool? RequireBothUsernameAndEmail;
    }

    public class RegisterPlayFabUserResult { }

    public class GetAccountInfoRequest { public string PlayFabId, Username; }

    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }

    public class UserAccountInfo
    {
        public string Username;
        public DateTime Created;
    }

    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }

    public class UpdateUserDataResult { }

    public class GetUserDataRequest { public string PlayFabId; }

    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }

    public class UserDataRecord { public string Value; }

    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsResult { }

    public class GetLeaderboardRequest { public string StatisticName; }

    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }

    public class PlayerLeaderboardEntry
    {
        public int Position, StatValue;
        public string DisplayName;
    }

    public class GetUserInventoryRequest { }

    public class GetUserInventoryResult { public List<ItemInstance> Inventory; }

    public class ItemInstance
    {
        public string ItemId, DisplayName;
        public DateTime? PurchaseDate;
    }

    public class ValidateGooglePlayPurchaseRequest { public string ReceiptJson, Signature; }

    public class ValidateGooglePlayPurchaseResult { }

    public class GetTitleDataRequest { public List<string> Keys; }

    public class GetTitleDataResult { public Dictionary<string, string> Data; }
}
