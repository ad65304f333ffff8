namespace Solmevio.Persistency
{
	/// <summary>
	/// Creates models wired to the data manager and encryption provider they use.
	/// </summary>
	public interface IOktModelFactory
	{
		T Create<T>() where T : IOktModel, new();
	}
}
