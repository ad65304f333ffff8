namespace Prime31.MessageKitLite
{
	/// <summary>
	/// implemented by classes that receive messages. Hey we have interfaces for a reason y'know!
	/// </summary>
	public interface MessageReceiver
	{
		/// <summary>
		/// messageType is an int key chosen by the sender.
		/// </summary>
		void onMessageReceived( int messageType );
	}


	/// <summary>
	/// Variant carrying one typed payload with the message.
	/// </summary>
	public interface MessageReceiver<T>
	{
		void onMessageReceived( int messageType, T message );
	}


	/// <summary>
	/// Variant carrying two typed payloads.
	/// </summary>
	public interface MessageReceiver<T,U>
	{
		void onMessageReceived( int messageType, T message, U other );
	}
}
