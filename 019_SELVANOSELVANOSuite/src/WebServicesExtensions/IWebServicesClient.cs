using System;
using System.IO;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
	using SELVANOWebServices;

	/// <summary>
	/// Interface for the main WebServices functionality
	/// </summary>
	public interface IWebServicesClient : IDisposable
	{
		/// <summary>
		/// Members here are named after the web service operations, which is why they use camelCase
		/// instead of .NET naming.
		/// </summary>
		string getAttributeAsString(string objectId, string attribute, string options);
		ResultSet queryObjects(string query, string criteria, string sortBy, string attributes, string options);
		string getPortalUrl(string objectId, string view, string options);
		/// <summary>
		/// Each inner array of attributes is one attribute entry sent with the new object.
		/// </summary>
		string createObject(string namespaceId, string typename, string name, string parentIds, string[][] attributes, string options);
		string createCopy(string objectIds, string parentIds, string[][] attributes, string options);
		void setAttribute(string objectId, string attribute, string value, string options);
		void setAttributes(string objectIds, string[][] attributes, string options);
		/// <summary>
		/// Returns the graph as one BinaryData, so the whole graph is held in memory.
		/// </summary>
		BinaryData getGraph(string objectIds, string options);

		/// <summary>
		/// Streaming variant of getGraph for large graphs; the caller owns the returned stream and
		/// must dispose it.
		/// </summary>
		Stream getGraphAsStream(string objectIds, string options);

		BinaryData getBinaryData(string objectId, string attribute, string options);
		void deleteObject(string objectId, string options);
		/// <summary>
		/// Each inner array of values is one measure value entry for the given model.
		/// </summary>
		void setSCMeasureValuesForModel(string model, string[][] values, string options);
		string performObjectOperation(string objectId, string operation, string options);
		void setBinaryData(string objectIds, string attribute, BinaryData value, string options);

		/// <summary>
		/// Get session ID or throws an exception with message "Login failed. Check username and password." if login failed. 
		/// </summary>
		string getSessionId();


		/// <summary>
		/// Parses queried attributes.
		/// </summary>
		/// <param name="attributesAsString">The attributes as a string separated by '|'-characters.</param>
		/// <returns>Empty array or os array of attribute names or names and language codes separated by '$'-character.</returns>
		string[] parseQueriedAttributes(string attributesAsString);
	}
}
