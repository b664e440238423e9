/*
 * Carries one search hit as a record of work id, rank, title, author, size, path, description and
 * write time, all fixed by the constructor. The string constants give a column name for each of
 * these values.
 */
using System;

namespace Talnevan.Blog.Search.Engine.Resultado
{
	public class ObjetoResultado
	{
		/// <summary>
		/// Each constant equals the name of the property it matches, so column names and property
		/// names line up.
		/// </summary>
		public const string WorkIdColumn = "WorkId";
		public const string RankColumn = "Rank";
		public const string TitleColumn = "Title";
		public const string AuthorColumn = "Author";
		public const string SizeColumn = "Size";
		public const string PathColumn = "Path";
		public const string DescriptionColumn = "Description";
		public const string WriteColumn = "Write";

		private long mWorkId = 0;
		private long mRank = 0;
		private string mTitle = String.Empty;
		private string mAuthor = String.Empty;
		private int mSize = 0;
		private string mPath = string.Empty;
		private string mDescription = string.Empty;
		/// <summary>
		/// The constructor always overwrites these initial values, including DateTime.MinValue
		/// here.
		/// </summary>
		private DateTime mWrite = DateTime.MinValue;

		public ObjetoResultado(
			long pWorkId, long pRank, string pTitle, string pAuthor, 
			int pSize, string pPath, string pDescription, DateTime pWrite
			)
		{
			this.mWorkId = pWorkId;
			this.mRank = pRank;
			this.mTitle = pTitle;
			this.mAuthor = pAuthor;
			this.mSize = pSize;
			this.mPath = pPath;
			this.mDescription = pDescription;
			this.mWrite = pWrite;
		}

		public long WorkId
		{
			get
			{
				return this.mWorkId;
			}
		}

		public long Rank
		{
			get
			{
				return this.mRank;
			}
		}

		public string Title
		{
			get
			{
				return this.mTitle;
			}
		}

		public string Author
		{
			get
			{
				return this.mAuthor;
			}
		}

		/// <summary>
		/// Size is the only property with a setter, so it alone can change after construction.
		/// </summary>
		public int Size
		{
			get
			{
				return this.mSize;
			}
			set
			{
				this.mSize = value;
			}
		}

		public string Path
		{
			get
			{
				return this.mPath;
			}
		}

		public string Description
		{
			get
			{
				return this.mDescription;
			}
		}

		public DateTime Write
		{
			get
			{
				return this.mWrite;
			}
		}
	}
}
