/*
 * Creates a blob storage service for the named container.
 */
namespace WelraTro.IO
{
	public interface IBlobStorageServiceFactory
	{
		IBlobStorageService Create(string containerName);
	}
}
