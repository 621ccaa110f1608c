/*
 * Keeps four correlation values (operation id, parent operation id, operation name and repository
 * name) in the logical call context, so a value set on one flow of execution follows it into the
 * calls and tasks started from it. Each setter stores its string under a private key, and the
 * matching getter reads it back. A getter returns an empty string when nothing was set or the
 * stored object is not a string, so callers never get null.
 */
using System.Runtime.Remoting.Messaging;

namespace WelraTro
{
    public static class CorrelationIdManager
    {
        /// <summary>
        /// Key names shared by each setter and its getter; a value stored under one key can be read
        /// only through the matching getter.
        /// </summary>
        private const string OperationIdKey = "OperationId";
        private const string ParentOperationIdKey = "ParentOperationId";
        private const string OperationNameKey = "OperationName";
        private const string RepositoryNameKey = "RepositoryName";

        public static void SetOperationId(string operationId)
        {
            CallContext.LogicalSetData(OperationIdKey, operationId);
        }

        public static string GetOperationId()
        {
            return CallContext.LogicalGetData(OperationIdKey) as string ?? string.Empty;
        }

        public static void SetParentOperationId(string operationId)
        {
            CallContext.LogicalSetData(ParentOperationIdKey, operationId);
        }

        public static string GetParentOperationId()
        {
            return CallContext.LogicalGetData(ParentOperationIdKey) as string ?? string.Empty;
        }

        public static void SetOperationName(string operationName)
        {
            CallContext.LogicalSetData(OperationNameKey, operationName);
        }

        public static string GetOperationName()
        {
            return CallContext.LogicalGetData(OperationNameKey) as string ?? string.Empty;
        }

        public static void SetRepositoryName(string repositoryName)
        {
            CallContext.LogicalSetData(RepositoryNameKey, repositoryName);
        }

        public static string GetRepositoryName()
        {
            return CallContext.LogicalGetData(RepositoryNameKey) as string ?? string.Empty;
        }
    }
}
