using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace RENLEREX.Common.Utils
{
	public class SqlUtils
	{
		public static void AndCondition( ref string sFilter,
										 string sCondition  )
		{	// Default Param
			AndCondition( ref sFilter, sCondition, true );
		}

		public static void AndCondition( ref string sFilter,
										 string sCondition,
										 bool   bAddWherePrefix )
		{
			// An empty filter with bAddWherePrefix false stays empty, so the first condition is
			// written with no keyword and the caller supplies WHERE or another joining word.
			if ( GenUtils.IsInvalidStr( sFilter ) )
			{	// This is the first condition
				if ( bAddWherePrefix )
				{
					sFilter = " WHERE ";
				}
			}
			else
			{	// Not the first condition, so add an "AND"
				sFilter = sFilter + " AND ";
			}

			// Put the new condition in parentheses
			sFilter = sFilter + "(" + sCondition + ") ";
		}


		//
		// Adds items to " Update ... SET "
		// Expects either a proper SQL value (text, sql name, etc., already formatted and surrounded by single quotes)
		//     or else it expects the Name of a sql parameter for this command (as in, the parameter begins with a @)
		//
		public static void AddUpdateParam( ref string sSetPhrase,
										   string sParameter,
										   string sValue )
		{
			// The first item starts the " SET " phrase; each later one is joined with ", ".
			if ( !sSetPhrase.IsValid() )
			{
				sSetPhrase = " SET ";
			}
			else
			{
				sSetPhrase = sSetPhrase + ", ";
			}

			sSetPhrase = sSetPhrase + sParameter + " = " + sValue;
		}


		//
		// Adds items to " Update ... SET "
		// Expects the Name of a sql parameter - assumes the parameter has the same name as the
		//    column we're updating, but with an @ prefixed
		//
		public static void AddUpdateParam( ref string sSetPhrase,
											 string sParameter )
		{
			if ( !sSetPhrase.IsValid() )
			{
				sSetPhrase = " SET ";
			}
			else
			{
				sSetPhrase = sSetPhrase + ", ";
			}

			// Each column is bound to a parameter of the same name with @ prefixed, e.g. "Status"
			// gives "Status = @Status", so the command must add a parameter with exactly that
			// name.
			sSetPhrase = sSetPhrase + sParameter + " = @" + sParameter;
		}

		/// <summary>
		/// Takes a list of Guids and turns it into the appropriate SQL collection
		/// string, with each Guid formatted for SQL and the whole list in parens
		/// </summary>
		public static string ToSqlCollectionString( List<Guid> guids )
		{
			if ( guids != null )
			{
				StringBuilder sb = new StringBuilder();

				bool firstTime = true;
				foreach ( Guid guid in guids )
				{
					// The comma goes before every Guid except the first, so three Guids give
					// "(a,b,c)" with no trailing comma.
					if ( !firstTime ) sb.Append( "," );

					sb.Append( guid.ToSql() );

					firstTime = false;
				}

				// An empty list gives "()", the same text as a null list.
				return "(" + sb.ToString() + ")";
			}
			else
				return "()";

		}
	}
}
