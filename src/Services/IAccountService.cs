/*
 * Contract for account state that callers read through AgentName and User and change only through
 * the async setters and Logout.
 */
using System.Threading.Tasks;
using UserAttendanceApp.ViewModel;

namespace UserAttendanceApp.Services
{
    public interface IAccountService
    {
        public string AgentName { get;}
        public UserViewModel User { get;}
        Task Initialize();
        Task Logout();
        Task SetAgentName(string agentName);
        Task SetUser(UserViewModel user);
    }
}
