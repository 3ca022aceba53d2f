using System.Text;
using System.Collections.Generic;

namespace GoogleImagePlugin
{	
	/// <summary>
	/// Contains query terms.
	/// </summary>
	/// <seealso cref="http://www.google.com/help/operators.html"/>
	/// <seealso cref="http://www.google.com/help/refinesearch.html#boolean_operators"/>
	internal abstract class QueryInfo
	{
		//stores terms used to "and" the query
		public List<string> AllWords = new List<string>( );
		//stores terms used to "or" the query
		public List<string> OrWords = new List<string>( );
		//stores terms used to "not" the query
		public List<string> NotWords = new List<string>( );
		
		/// <summary>
		/// start is the result offset passed straight into the query's start parameter.
		/// </summary>
		public abstract string GetUrl(int start);
		
		public string Domain { get; set; }
		
		/// <summary>
		/// Null Domain becomes an empty string so the formatted url never contains the text of a
		/// null.
		/// </summary>
		protected string GetDomain()
		{
			if (Domain == null)
			{
				return "";
			}
			
			return Domain;
		}
		
		/// <summary>
		/// Each word is followed by one space, so the result has a trailing space, and an empty
		/// list gives an empty string.
		/// </summary>
		protected string GetWords(List<string> list)
		{
			StringBuilder builder = new StringBuilder();
			
			foreach (string word in list)
			{
				//create the url
				builder.AppendFormat("{0} ", word);
			}
			
			return builder.ToString();
		}
		
		/// <summary>
		/// Debug listing only: every word ends with ", " and a null Domain prints as blank.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			
			builder.Append("All:         ");
			foreach (string word in AllWords)
				builder.AppendFormat("{0}, ", word);
			builder.Append("\n");
			
			builder.Append("Or:          ");
			foreach (string word in OrWords)
				builder.AppendFormat("{0}, ", word);
			builder.Append("\n");
			
			builder.Append("Not:         ");
			foreach (string word in NotWords)
				builder.AppendFormat("{0}, ", word);
			builder.Append("\n");
			
			builder.AppendFormat("Domain:      {0}\n", Domain);
			
			return builder.ToString();
		}
	}
}
