namespace Dalronia.IO
{
	/// <summary>Allows to transform URI to another URI.</summary>
	/// <param name="baseUri">Resource retrieved as <paramref name="resource" /></param>
	/// <param name="resource">Resource to transform.</param>
	/// <param name="result">New URI.</param>
	/// <returns>
	/// If transform applied, then <see langword="true" />; otherwise, <see langword="false" />.
	/// </returns>
	internal delegate bool RedirectHandler(string baseUri, Resource resource, out Resource result);
}
