/*
 * Holds a search scope as a name and description pair, set once by the constructor and never
 * changed afterwards, with read-only access to both.
 */
namespace Talnevan.Blog.Search.Engine.Resultado
{
	public class AmbitoBusqueda
	{
		private string mNombre = string.Empty;
		private string mDescription = string.Empty;

		public AmbitoBusqueda(string pNombre, string pDescription)
		{
			mNombre = pNombre;
			mDescription = pDescription;
		}

		public string Nombre
		{
			get
			{
				return mNombre;
			}
		}

		public string Description
		{
			get
			{
				return mDescription;
			}
		}

		/// <summary>
		/// Only the name is returned, so any display that relies on ToString shows the scope name
		/// without its description.
		/// </summary>
		public override string ToString()
		{
			return mNombre;
		}
	}
}
