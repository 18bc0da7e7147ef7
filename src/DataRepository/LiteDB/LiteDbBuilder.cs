/*
 * Collects LiteDB connection options through chained setters, each returning the same builder, and
 * turns them into a ConnectionString in BuildConnection. Options that are never set keep their
 * field defaults: an empty file name, read-only off, a null password, a direct connection, no
 * upgrade and a zero initial size. IsReadOnly can only switch read-only on.
 */
using LiteDB;

namespace IXVEVO.Valvara.Core.Model.DataRepository.LiteDB
{
    public sealed class LiteDbBuilder
    {
        private string _fileName = string.Empty;
        private bool _readOnly;
        private string _password;
        private bool _isShared;
        private bool _upgrade;
        private long _initialSize;

        public LiteDbBuilder WithFileName(string filename)
        {
            _fileName = filename;
            return this;
        }

        public LiteDbBuilder IsReadOnly()
        {
            _readOnly = true;
            return this;
        }

        public LiteDbBuilder WithPassword(string password)
        {
            _password = password;
            return this;
        }

        public LiteDbBuilder IsSharedDB(bool isShared)
        {
            _isShared = isShared;
            return this;
        }

        public LiteDbBuilder WithUpgrade(bool upgrade)
        {
            _upgrade = upgrade;
            return this;
        }

        public LiteDbBuilder WithInitialSize(long initialSize)
        {
            _initialSize = initialSize;
            return this;
        }

        // build
        public ConnectionString BuildConnection()
        {
            // The shared flag chooses the connection mode: true gives Shared, and anything else
            // gives Direct, which is also the result when IsSharedDB is never called. Each call
            // builds a new object from the current field values.
            return new ConnectionString()
            {
                Filename = _fileName,
                ReadOnly = _readOnly,
                Password = _password,
                Upgrade = _upgrade,
                InitialSize = _initialSize,
                Connection = _isShared ? ConnectionType.Shared : ConnectionType.Direct
            };
        }
    }
}
