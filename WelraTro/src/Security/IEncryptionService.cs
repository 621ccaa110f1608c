/*
 * Encrypts a string symmetrically and decrypts it back, string in and string out.
 */
namespace WelraTro.Security
{
	public interface IEncryptionService
	{
		string EncryptSymmetrical(string plainContent);
		string DecryptSymmetrical(string encryptedContent);
	}
}
