/*
 * Imports documents for one publication through a FormatRegistry and caches the results, so a
 * cached source or node position is processed only once. Each import gets its own ImageLayout.
 * Dispose calls n03B8.Dispose on every document the session kept, cached or not, and afterwards
 * both Import overloads throw InvalidOperationException.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Dalronia.IO;
using Dalronia.Collections;
using Dalronia.Fonts;
using Dalronia.Publisher.Layouts;
using Dalronia.Publisher.Formats;
using Dalronia.Configuration;
using Dalronia.Xml;

#endregion

namespace Dalronia.Publisher
{
	internal class ImportSession : IDisposable
	{
		private readonly Publication publication;
		internal readonly FormatRegistry Registry;

		private readonly ResolverContext resolver;

		private readonly AttributeLookup<Document> cache;
		private readonly List<Document> uncached;
		private bool disposed;

		public ImportSession(Publication publication, FormatRegistry registry)
		{
			this.publication = publication;
			this.Registry = registry;

			resolver = new ResolverContext((Dalronia.Publisher.Configuration.PublisherConfig)publication.n007A[Dalronia.Configuration.ConfigurationKey.n3C7C], registry.Resolvers);

			cache = new AttributeLookup<Document>(false, new CacheEntry<Document>[] {});
			uncached = new List<Document>();
		}

		#region Resolver

		public ResolverContext Resolver
		{
			get { return resolver; }
		}

		#endregion

		/// <summary>
		/// The cache key is source.n34DC. A null source skips the cache, reaches NotFoundFormat
		/// through the registry, and its result is kept nowhere. A result is cached only when n34DC
		/// is non-empty and n42FC is null or true; otherwise it goes to uncached, so Dispose still
		/// reaches it.
		/// </summary>
		public Document Import(InputSource source, global::Dalronia.Publisher.Log log, Rectangle2 defaultBox)
		{
			if (disposed)
			{
				throw new InvalidOperationException("Object have been already disposed");
			}

			Document t;
			if (source != null)
			{
				if (cache.TryGetValue(source.n34DC, out t))
				{
					return t;
				}
			}

			Layouts.ImageLayout layout = new Layouts.ImageLayout(defaultBox, publication, log);
			t = Append(source, layout, log, defaultBox);

			if (source != null)
			{
				if (!string.IsNullOrEmpty(source.n34DC) && (source.n42FC ?? true))
				{
					cache[source.n34DC] = t;
				}
				else
				{
					uncached.Add(t);
				}
			}

			return t;
		}

		public Document Import(global::Dalronia.Xml.XmlNode node, global::Dalronia.Xml.Styles.XmlContext context, Log log, Rectangle2 defaultBox, Document parent)
		{
			if (disposed)
			{
				throw new InvalidOperationException("Object have been already disposed");
			}

			// The key is base URI, line and column, for example "a.xml#12#5". With a parent it
			// adds the identity hash of parent.n03B8 as eight hex digits, so the same node under
			// different parent objects is imported separately.
			string key = parent == null
			             	? string.Format("{0}#{1}#{2}", node.BaseURI, node.LineNumber, node.LinePosition)
			             	: string.Format("{0}#{1}#{2}#{3:X8}", node.BaseURI, node.LineNumber, node.LinePosition,
			             	                RuntimeHelpers.GetHashCode(parent.n03B8));

			Document t;
			if (cache.TryGetValue(key, out t))
			{
				return t;
			}

			Layouts.ImageLayout layout = new Layouts.ImageLayout(defaultBox, publication, log);
			layout.Parent = parent;

			t = Registry.Append(node, context, layout, log, defaultBox);

			// Every result is cached, a NotFoundFormat one included, so a failed node is not
			// retried in this session.
			cache[key] = t;

			return t;
		}

		internal Document Append(InputSource source, string formatName, global::Dalronia.Publisher.Formats.PageLayout layout, global::Dalronia.Publisher.Log log,
		                      Rectangle2 defaultBox)
		{
			return Registry.Append(source, formatName, layout, log, defaultBox);
		}

		public Document Append(InputSource source, ILayout layout, global::Dalronia.Publisher.Log log, Rectangle2 bbox)
		{
			return Registry.Append(source, layout, log, bbox);
		}

		public bool IsKnownType(string contentType)
		{
			return Registry.IsKnownType(contentType);
		}
		#region Implementation of IDisposable

		public void Dispose()
		{
			if (!disposed)
			{
				foreach (Document textMapDocument in cache.Values)
				{
					textMapDocument.n03B8.Dispose();
				}

				foreach (Document textMapDocument in uncached)
				{
					textMapDocument.n03B8.Dispose();
				}

				disposed = true;
			}

			// Repeated calls do nothing more.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
