/*
 * One method that maps a resource name to a string result.
 */
namespace ElneRen.Services
{
    public interface IResourceService
    {
        string CreateResource(string resourceName);
    }
}
