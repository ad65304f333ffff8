namespace Solmevio.Persistency
{
	/// <summary>
	/// A game-side data object that copies its state from and to a model.
	/// </summary>
	public interface IModelObject
	{
		void FromModel(IOktModel pModel);

		void ToModel(IOktModel pModel);
	}
}
