/*
 * Creates optional content groups and builds visibility expressions over them. Each expression it
 * builds is recorded in a set that the rest of the renderer can read through Expressions. It also
 * holds one default configuration and a map of named configurations, created on first use.
 */
using Dalronia.Collections;
using Dalronia.Drawing.OptionalContent;

namespace Dalronia.Publisher.Rendering.Collections {
    /// <summary>
    /// Менеджер ОК слоев.
    /// </summary>
    internal class OptionalContentRegistry {
        private Document2 document;
        private Set<OptionalContentGroup> groups;
        /// <summary>
        /// Counter for automatic group ids. It starts at 0 and moves only when Add receives a null
        /// id.
        /// </summary>
        private int nextId;
        private ContentGroup defaultConfiguration;
        private Set<VisibilityExpression> expressions;
        private TagMap<string, ContentGroup> configurations;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public OptionalContentRegistry(Document2 document, Set<OptionalContentGroup> groups) {
            // The group set comes from the caller and is filled in place by Add. The expression
            // set and the default configuration are new to each registry.
            this.document = document;
            this.groups = groups;
            expressions = new Set<VisibilityExpression>();
            defaultConfiguration = new ContentGroup();
        }

        internal Document2 Context {
            get {
                return document;
            }
        }

        internal Set<OptionalContentGroup> Groups {
            get {
                return groups;
            }
        }

        internal Set<VisibilityExpression> Expressions {
            get {
                return expressions;
            }
        }

        /// <summary>
        /// Add optional content group
        /// </summary>
        public OptionalContentGroup Add(string name, object id) {
            // Explicit ids are used as given and do not advance nextId.
            if (id == null) {
                id = nextId++;
            }
            OptionalContentGroup group = new OptionalContentGroup(name, id, document);
            return groups.Add(group);
        }

        /// <summary>
        /// Если в кандидаты попал ровно один не null ОК- выражение, то возвращает именно его.
        /// </summary>
        private IVisibilityFilter FindSingle(IVisibilityFilter[] items) {
            int count = 0;
            int i = -1;
            for (int k = 0; k < items.Length; k++) {
                if (items[k] != null) {
                    count++;
                    i = k;
                }
            }

            if (count== 1) {
                return items[i];
            }
            return null;
        }

        /// <summary>
        /// Logical and. 
        /// </summary>
        public IVisibilityFilter AllOn(params OptionalContentGroup[] items) {
            VisibilityExpression expression = new VisibilityExpression(VisibilityExpression.ExpressionMode.AllOn, items);
            expressions.Add(expression);
            return expression;
        }

        /// <summary>
        /// Logical or.
        /// </summary>
        public IVisibilityFilter AnyOn(params OptionalContentGroup[] items) {
            VisibilityExpression expression = new VisibilityExpression(VisibilityExpression.ExpressionMode.AnyOn, items);
            expressions.Add(expression);
            return expression;
        }

        /// <summary>
        /// Logical and for inverted membership.
        /// </summary>
        public IVisibilityFilter AllOff(params OptionalContentGroup[] items) {
            VisibilityExpression expression = new VisibilityExpression(VisibilityExpression.ExpressionMode.AllOff, items);
            expressions.Add(expression);
            return expression;
        }

        /// <summary>
        /// Logical or for inverted membership.
        /// </summary>
        public IVisibilityFilter AnyOff(params OptionalContentGroup[] items) {
            VisibilityExpression expression = new VisibilityExpression(VisibilityExpression.ExpressionMode.AnyOff, items);
            expressions.Add(expression);
            return expression;
        }

        /// <summary>
        /// Объединяет выражения.
        /// Единственное не null выражение возвращается как есть; Combine(null, null) == null.
        /// </summary>
        public IVisibilityFilter CombineOr(params IVisibilityFilter[] items) {
            // A null result here means there were zero or several non-null items, so the loop
            // below is needed to tell those two cases apart.
            IVisibilityFilter single = FindSingle(items);
            if (single != null) {
                return single;
            }

            bool allNull = true;
            foreach(IVisibilityFilter item in items) {
                if (item != null) {
                    allNull = false;
                    break;
                }
            }

            if (allNull) {
                return null;
            }

            // For example, CombineOr(a, b) reaches this point, and the whole array, including any
            // nulls among the items, goes into one Transient-mode expression.
            VisibilityExpression expression = new VisibilityExpression(VisibilityExpression.ExpressionMode.Transient, items);
            expressions.Add(expression);
            return expression;
        }

        /// <summary>
        /// Wraps the items in an Inverted-mode expression and records it. Unlike CombineOr, there
        /// is no single-item or all-null shortcut.
        /// </summary>
        public IVisibilityFilter CombineAnd(params IVisibilityFilter[] items) {
            VisibilityExpression expression = new VisibilityExpression(VisibilityExpression.ExpressionMode.Inverted, items);
            expressions.Add(expression);
            return expression;
        }

        /// <summary>
        /// Wraps the items in a Composite-mode expression and records it, with no shortcut for null
        /// or single items.
        /// </summary>
        public IVisibilityFilter CombineNot(params IVisibilityFilter[] items) {
            VisibilityExpression expression = new VisibilityExpression(VisibilityExpression.ExpressionMode.Composite, items);
            expressions.Add(expression);
            return expression;
        }

        public ContentGroup Default {
            get { return defaultConfiguration; }
        }

        /// <summary>
        /// Named configuration.
        /// </summary>
        public ContentGroup this[string name] {
            get {
                // Returns null until the first named configuration has been added.
                if (configurations != null) {
                    return configurations[name];
                }
                return null;
            }
        }

        /// <summary>
        /// Creates the map on first use and keys each configuration by its Name.
        /// </summary>
        public void Add(ContentGroup config) {
            if (configurations == null) {
                configurations = new TagMap<string, ContentGroup>();
            }
            configurations.Add(config.Name, config);
        }
    }
}
