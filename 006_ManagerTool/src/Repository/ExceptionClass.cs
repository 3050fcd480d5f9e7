/*
 * Defines repository exceptions that keep a wrapped exception in their own clsExtException
 * property and can also record the path that failed.
 */
using System;

namespace ManagerTool.Repository
{
	class MTRepositoryException : Exception
	{
		private Exception _clsExtException;
		public Exception clsExtException
		{
			get
			{
				return _clsExtException;
			}
			set
			{
				_clsExtException = value;
			}
		}

		public MTRepositoryException()
		{
		}

		public MTRepositoryException(Exception ex)
		{
			this.clsExtException = ex;
		}
	}


	class MTRepositoryAccessException : MTRepositoryException
	{
		private string _strPath;
		public string strPath
		{
			get
			{
				return _strPath;
			}
		}

		/// <summary>
		/// Leaves _strPath null, whereas the exception-only overload sets it to an empty string.
		/// </summary>
		public MTRepositoryAccessException()
		{
		}

		public MTRepositoryAccessException(Exception ex)
			: base(ex)
		{
			_strPath = string.Empty;
		}

		public MTRepositoryAccessException(Exception ex, string strPath)
			: base(ex)
		{
			_strPath = strPath;
		}

		/// <summary>
		/// Passing null leaves clsExtException null, so only the path is carried.
		/// </summary>
		public MTRepositoryAccessException(string strPath)
			: base(null)
		{
			_strPath = strPath;
		}
	}
}
