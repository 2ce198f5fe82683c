using System.Collections.Generic;

namespace Brinotro.SoftwareUpdate.Net
{
    public class ConnectionProvider
    {
        private List<ICsuClientConnection> _connections = new List<ICsuClientConnection>();

        public int ConnectionCount
        {
            get { return _connections.Count; }
        }

        //Get a connection - attempt to acquire an existing connection to this uri, or spawn a new connection
        public ICsuClientConnection GetConnection( string serverString )
        {
            ICsuClientConnection connection = null;
            lock ( _connections )
            {
                foreach ( ICsuClientConnection connect in _connections )
                {
                    if ( connect.ServerString == serverString )
                    {
                        connection = connect;
                        _connections.Remove( connect );
                        break;
                    }
                }
            }

            if ( connection == null )
            {
                // A new connection is connected and attached to this provider; it joins the idle
                // list only when it is released, so no other caller gets it while it is in use.
                connection = CsuClientConnectionBase.Create( serverString );
                connection.Connect();
                ( (CsuClientConnectionBase) connection ).AttachToProvider( this );
            }

            return connection;
        }

        //Release a connection - allow another to use it if it is still connected, otherwise detach it from this provider
        public void ReleaseConnection( ICsuClientConnection connection )
        {
            if ( connection.IsConnected )
            {
                lock ( _connections )
                {
                    _connections.Add( connection );
                }
            }
            else
            {
                ( (CsuClientConnectionBase) connection ).DetachFromProvider( this );
            }
        }

        //Add a CsuClientConnection - add the connection to the available connections
        public void AddConnection( ICsuClientConnection connection )
        {
            lock ( _connections )
            {
                ( (CsuClientConnectionBase) connection ).AttachToProvider( this );
                _connections.Add( connection );
            }
        }

        //check if connection is active, simple but pretty useless if not checked within lock
        public bool IsActive( ICsuClientConnection connection )
        {
            return !_connections.Contains( connection );
        }
    }
}
