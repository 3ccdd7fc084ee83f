/*
 * Abstract disposable base whose subclasses report a ResourceType, create child resources of a
 * given type and share the protected Hashtable entries.
 */
using System;

namespace Dalronia {
internal abstract class Resource : IDisposable {
			protected System.Collections.Hashtable entries;

			public enum ResourceType {
				None
			}

			public abstract void Dispose();

			/// <summary>
			/// 获取缓存类型
			/// </summary>
			public abstract ResourceType Type {
				get;
			}

			public abstract Resource CreateChild(ResourceType type);


			protected Resource() {
			}
}
}
