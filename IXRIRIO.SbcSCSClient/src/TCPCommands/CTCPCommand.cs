namespace IXRIRIO.SbcSCSClient.TCPCommands {
	using System;
	using System.Reflection;

    /// <summary>
    /// Base for one request/answer exchange: subclasses supply a command code, optional send
    /// parameters and optional answer parsing.
    /// </summary>
    internal abstract class CTCPCommand {

        protected abstract byte commandCode { get;}
        protected CTCPClientConnection m_tcpClientConnection;


        /// <summary>
        /// Executes the command.
        /// </summary>
        protected virtual void executeInternal() {
            // send the command
            this.m_tcpClientConnection.sbc.clearWriteBuffer();
            // The command byte is always first in the request; subclass parameters follow it.
            this.m_tcpClientConnection.sbc.writeBYTEToSendBuffer(this.commandCode, "Command");
            this.send();
            this.m_tcpClientConnection.sbc.writeBuffer();

            // receive the answer
            this.m_tcpClientConnection.sbc.readBuffer(this.getWaitTimeout());
            byte returnValue = this.m_tcpClientConnection.sbc.readBYTEFromInputBuffer("ReturnValue");

            // if the return value is 0 then an exception has occurred: throw it
            if(returnValue == 0) {
                string exceptionMessage = this.m_tcpClientConnection.sbc.readStringFromInputBuffer("ErrorMessage");
                // The type name comes from the server; lookup failure yields null rather than
                // throwing.
                Type exceptionType = System.Type.GetType(this.m_tcpClientConnection.sbc.readStringFromInputBuffer("ExceptionType"), throwOnError: false);

                // Anything unresolved or not an Exception falls back to plain Exception, so only
                // exception types are built.
                if (exceptionType == null || !typeof(Exception).IsAssignableFrom(exceptionType)) {
                    exceptionType = typeof(Exception);
                } // if

                // Only a constructor taking a single message string is used; types without one get
                // a plain Exception carrying the message.
                ConstructorInfo constructor = exceptionType.GetConstructor(new Type[] {typeof(string)});
                Exception exception;

                if (constructor != null) {
                    exception = (Exception)constructor.Invoke(new object[] { exceptionMessage });
                } else {
                    exception = new Exception(exceptionMessage);
                } // if

                throw exception;
            } // if

            // read the resulting parameter
            this.read();
        } // execute



        /// <summary>
        /// Gets the desired timeout. If no timeout is received within this time interval, an exception is thrown.
        /// </summary>
        /// <returns>A timeout to wait.</returns>
        protected virtual int getWaitTimeout() {
            // Subclasses override this for commands that need longer to answer.
            return (int)CTCPClientConnection.DEFAULT_TIMEOUT.TotalMilliseconds;
        } // getWaitTimeout

        /// <summary>
        /// Sends the necessary parameters
        /// </summary>
        protected virtual void send() {
            // to be overridden
        } // send

        /// <summary>
        /// Reads the resulting parameters
        /// </summary>
        protected virtual void read() {
            // to be overridden
        } // read

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="a_tcpClientConnection">TCPClientConnection to use.</param>
        internal void execute(CTCPClientConnection a_tcpClientConnection) {
            // The connection is stored before any check because send and read use it.
            this.m_tcpClientConnection = a_tcpClientConnection;

            // check whether the client is still connected to the server
            if (this.m_tcpClientConnection.sbc == null) {
                this.m_tcpClientConnection.disconnectFromServer();
                throw new Exception(this.m_tcpClientConnection.rm.getString("strNotConnectedException"));
            } // if

            // Disconnect from the server is a little bit problematic because 
            // other threads could disconnect or reconnect at the same time.
            // The following lock does not ensure everything, but it ensures most cases.
            lock (this.m_tcpClientConnection) {
                // do not try to execute it the client has been disconnected in the meanwhile
                if (this.m_tcpClientConnection.sbc == null) {
                    throw new Exception(this.m_tcpClientConnection.rm.getString("strNotConnectedException"));
                } // if

                this.executeInternal();
            } // lock
        } // execute



    } // CTCPCommand
} // namespace
