/*
 * Pairs an awaitable bool StartLoginAsync with a synchronous bool CheckCredentials.
 */
using System.Threading.Tasks;

namespace iService.Interfaces
{
    public interface ILogin
    {
        Task<bool> StartLoginAsync();

        bool CheckCredentials();
    }
}
