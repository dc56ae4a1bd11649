/*
 * Keeps the signed-in agent name and user in memory and mirrors each change to local storage under
 * fixed keys, so Initialize can restore both after a reload. Logout clears the memory copies and
 * the stored entries.
 */
using System.Threading.Tasks;
using UserAttendanceApp.ViewModel;

namespace UserAttendanceApp.Services
{
    public class AccountService : IAccountService
    {
        private ILocalStorageService _localStorageService;

        public string AgentName { get; private set; }
        public UserViewModel User { get; private set; }

        /// <summary>
        /// Initialize, Logout and the setters must all use these same keys for a value to
        /// round-trip.
        /// </summary>
        string _agentKey = "agentName";
        string _userKey = "user";

        public AccountService(
            ILocalStorageService localStorageService
        )
        {
            _localStorageService = localStorageService;
        }
        
        public async Task Initialize()
        {
            // An absent key comes back as null here, while Logout sets an empty string, so callers
            // may see either when no agent is set.
            AgentName = await _localStorageService.GetItem<string>(_agentKey);
            User = await _localStorageService.GetItem<UserViewModel>(_userKey);
        }

        public async Task Logout()
        {
            AgentName = string.Empty;
            User = null;
            await _localStorageService.RemoveItem(_agentKey);
            await _localStorageService.RemoveItem(_userKey);
            
        }

        public async Task SetAgentName(string agentName)
        {
            AgentName = agentName;

            await _localStorageService.SetItem(_agentKey, agentName);
        }

        public async Task SetUser(UserViewModel user)
        {
            User = user;

            await _localStorageService.SetItem(_userKey, user);
        }
    }
}
