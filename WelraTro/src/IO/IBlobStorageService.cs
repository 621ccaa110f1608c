/*
 * Contract for a store of named blobs, mostly asynchronous. It uploads with optional string
 * metadata, opens streams for writing or reading, and downloads into a stream the caller supplies.
 * It also deletes blobs by name list or by directory and sets arbitrary tags. Expiration tags are
 * set one blob at a time, removed in bulk and queried back as the names of expired blobs. Every
 * member takes an optional CancellationToken.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.IO
{
	public interface IBlobStorageService
	{
		Task UploadBlobAsync(string blobName, Stream stream, System.Collections.Generic.IDictionary<string, string> metaData = null, CancellationToken cancellationToken = default);

		Task<Stream> OpenWriteAsync(string blobName, CancellationToken cancellationToken = default);

		/// <summary>
		/// Returns a BlobReaderInfo rather than a bare Stream; bufferSize defaults to 1048576,
		/// which is 1024 × 1024.
		/// </summary>
		Task<BlobReaderInfo> OpenReadAsync(string blobName, int bufferSize = 1048576, CancellationToken cancellationToken = default);

		void DownloadBlobContentToStream(string blobName, Stream dataStream, CancellationToken cancellationToken = default);


		Task RemoveAllAsync(System.Collections.Generic.IEnumerable<string> blobsToDelete, CancellationToken cancellationToken = default);


		Task RemoveAllInDirectoryAsync(string directory, CancellationToken cancellationToken = default);



		void SetTags(string blobName, System.Collections.Generic.IDictionary<string, string> tags, CancellationToken cancellationToken = default);
		Task SetTagsAsync(string blobName, System.Collections.Generic.IDictionary<string, string> tags, CancellationToken cancellationToken = default);


		void SetExpirationTag(string storageFileName, System.DateTime expirationDate, CancellationToken cancellationToken = default);
		Task SetExpirationTagAsync(string blobName, System.DateTime expirationDateTime, CancellationToken cancellationToken = default);
		/// <summary>
		/// Bulk removal of expiration tags, taking many blob names where setting a tag takes one.
		/// </summary>
		Task RemoveExpirationTagAsync(System.Collections.Generic.IEnumerable<string> blobsToUnTag, CancellationToken cancellationToken = default);
		/// <summary>
		/// Returns only names, so acting on the expired blobs takes a separate call such as
		/// RemoveAllAsync.
		/// </summary>
		Task<System.Collections.Generic.IEnumerable<string>> GetExpiredBlobNamesAsync(CancellationToken cancellationToken = default);
	}
}
