using ValueAttribute = Dalronia.Xml.FO.IAttributeValue;
using ResolveContext = Dalronia.Xml.IContext;
using Area = Dalronia.Xml.PropertyName;
namespace Dalronia.Xml.FO.Borders {
	using System;
	using Dalronia.Core;
	using Dalronia.Xml.FO.Attributes;
	using Dalronia.Xml.FO.Formatting;
	/// <summary>
	/// Этот класс реализует расстояния, задаваемые интервалами, например таким атрибутом как text-indent, а также таким, как два класса отступов.
	/// </summary>
	internal class Dimension {
		/// <summary>
		/// Перечисление типов.
		/// </summary>
		public enum DimensionType {
			/// <summary>
			/// Другой тип, не три перечисленных.
			/// </summary>
			Empty,
			/// <summary>
			/// Детерминированный.
			/// </summary>
			Margin,
			/// <summary>
			/// Недетерминированный.
			/// </summary>
			Space,
			/// <summary>
			/// Отступ.
			/// </summary>
			Indent
		}
		/// <summary>
		/// Класс, реализующий вычисляемый типизованный размер интервала.
		/// </summary>
		private class MarginLength:Dimension {
			private ValueAttribute attribute;
			private double length;
			/// <summary>
			/// Конструктор. 
			/// </summary>
			/// <param name="attribute">Атрибут с размером интервала.</param>
			/// <param name="length">Значение интервала.</param>
			public MarginLength(ValueAttribute attribute, double length) {
				this.length=length;
				this.attribute=attribute;
			}
			/// <summary>
			/// Margins are always kept, unlike spaces, whose retention depends on the evaluated
			/// value.
			/// </summary>
			public override bool IsDiscardable {
				get {
					return false;
				}
			}
			/// <summary>
			/// Размер.
			/// </summary>
			public override double Length {
				get {
					return length;
				}
			}
			/// <summary>
			/// Тип интервала.
			/// </summary>
			public override DimensionType Type {
				get {
					return DimensionType.Margin;
				}
			}
			public override FuzzyNumber Space {
				get {
					// Exposes the fixed margin length as a fuzzy value, giving margins and spaces
					// one shape for later merging.
					return FuzzyNumber.Create(length, 0, false);
				}
			}
			public override Dimension Clone() {
				return new MarginLength(attribute, length);
			}
			/// <summary>
            /// Инициализация интервала. Просто вычисляет его размер и записывает в поле.
            /// </summary>
            /// <param name="context">Контекст.</param>
			/// <param name="parentSize">Размер родительского объекта.</param>
			/// <param name="conditionalLength">Длина интервала замены. Если атрибут задан как conditional, то используется этот параметр.</param>
			/// <param name="progress">Отчет о выполнении. В него добавляются ошибки во время работы.</param>
			public override void Init(ResolveContext context, double parentSize, double conditionalLength, ProgressTracker progress) {
				// Type 1 means the attribute is conditional, so the length given by the caller is
				// used in place of evaluating the attribute.
				if(attribute.Type==1) {
					length=conditionalLength;
				} else {
					length=attribute.ToLength(context, parentSize).Value;
				}
				// A length that cannot be evaluated becomes 0 with a warning, so later sums never
				// carry NaN.
				if(double.IsNaN(length)) {
					// Warnings are recorded only when a tracker is passed; a null tracker silently
					// yields 0.
					if(progress!=null) progress.Warnings.Add(new Dalronia.Core.Warning("Invalid margin width.", "FO", context.GetValue()));
					length=0;
				}
			}
            /// <summary>
			/// Инициализация интервала. Просто вычисляет его размер и записывает в поле.
            /// </summary>
            /// <param name="context">Контекст.</param>
			/// <param name="parent">Родительский объект.</param>
            /// <param name="name">Имя свойства.</param>
			/// <param name="conditionalLength">Длина интервала замены. Если атрибут задан как conditional, то используется этот параметр.</param>
			/// <param name="progress">Отчет о выполнении. В него добавляются ошибки во время работы.</param>
			public override void Init(ResolveContext context, Area parent, Area name, double conditionalLength, ProgressTracker progress) {
				if(attribute.Type==1) {
					length=conditionalLength;
				} else {
					length=attribute.ToLength(context, parent, name).Value;
				}
				if(double.IsNaN(length)) {
					if(progress!=null) progress.Warnings.Add(new Dalronia.Core.Warning("Invalid margin width.", "FO", context.GetValue()));
					length=0;
				}
			}
		}
		/// <summary>
		/// Класс, реализующий вычисляемый интервал, заданный набором атрибутов min, opt, max. 
		/// </summary>
		private class SpaceLength:Dimension {
			private FuzzyNumber space;
			private LengthRangeAttribute2 attribute;
			/// <summary>
			/// Конструктор.
			/// </summary>
			/// <param name="range">Объект, представляющий установки min, opt, max в xml-описании формата.</param>
			/// <param name="space">В случае статистической длины - ее значение.</param>
			public SpaceLength(LengthRangeAttribute2 range, FuzzyNumber space) {
				attribute=range;
				this.space=space;
			}
			/// <summary>
			/// Длина.
			/// </summary>
			public override FuzzyNumber Space {
				get {
					return space;
				}
			}
			public override bool IsDiscardable {
				get {
					// Discardability follows the value built in Init: the last CreateFilled
					// argument is true when conditionality is absent or of type 1.
					return space.IsNormal;
				}
			}
			/// <summary>
			/// Тип интервала.
			/// </summary>
			public override DimensionType Type {
				get {
					return DimensionType.Space;
				}
			}
			public override Dimension Clone() {
				return new SpaceLength(attribute, space);
			}
			/// <summary>
			/// Инициализация интервала. Вычисляет его значение по атрибутам min, opt, max, если они заданы.
			/// </summary>
			/// <param name="context">Контекст.</param>
			/// <param name="parentSize">Размер родительского объекта.</param>
			/// <param name="conditionalLength">Длина интервала замены. Если атрибут задан как conditional, то используется этот параметр.</param>
			/// <param name="progress">Отчет о выполнении. В него добавляются ошибки во время работы.</param>
			public override void Init(ResolveContext context, double parentSize, double conditionalLength, ProgressTracker progress) {
				// A null attribute means the space was built from a given FuzzyNumber; Init then
				// keeps that value.
				if(attribute!=null) {
					// A missing min, opt or max becomes NaN, so CreateFilled fills it from the
					// others, as in the Area overload.
					space=FuzzyNumber.CreateFilled(
						attribute.Minimum!=null?attribute.Minimum.ToLength(context, parentSize).Value:double.NaN,
						attribute.Optimum!=null?attribute.Optimum.ToLength(context, parentSize).Value:double.NaN,
						attribute.Maximum!=null?attribute.Maximum.ToLength(context, parentSize).Value:double.NaN,
						(attribute.Precedence!=null&&attribute.Precedence.Type==3)?int.MaxValue:attribute.Precedence!=null?(int)attribute.Precedence.ToLength(context, 0).Value:0,
						attribute.Conditionality==null||attribute.Conditionality.Type==1
						);
				}
			}
            /// <summary>
			/// Инициализация интервала. Вычисляет его значение по атрибутам min, opt, max, если они заданы.
            /// </summary>
            /// <param name="context">Контекст.</param>
			/// <param name="parent">Родительский объект.</param>
            /// <param name="name">Имя свойства.</param>
			/// <param name="conditionalLength">Длина интервала замены. Если атрибут задан как conditional, то используется этот параметр.</param>
			/// <param name="progress">Отчет о выполнении. В него добавляются ошибки во время работы.</param>
			public override void Init(ResolveContext context, Area parent, Area name, double conditionalLength, ProgressTracker progress) {
				if(attribute!=null) {
					space=FuzzyNumber.CreateFilled(
						attribute.Minimum!=null?attribute.Minimum.ToLength(context, parent, name).Value:double.NaN,
						attribute.Optimum!=null?attribute.Optimum.ToLength(context, parent, name).Value:double.NaN,
						attribute.Maximum!=null?attribute.Maximum.ToLength(context, parent, name).Value:double.NaN,
						(attribute.Precedence!=null&&attribute.Precedence.Type==3)?int.MaxValue:attribute.Precedence!=null?(int)attribute.Precedence.ToLength(context, 0).Value:0,
						attribute.Conditionality==null||attribute.Conditionality.Type==1
						);
				}
			}
		}	
		/// <summary>
		/// Тип размера.
		/// </summary>
		public virtual DimensionType Type {
			get {
				return DimensionType.Empty;
			}
		}
		/// <summary>
		/// Размеры.
		/// </summary>
		public virtual FuzzyNumber Space {
			get {
				return FuzzyNumber.None;
			}
		}
		/// <summary>
		/// Длина.
		/// </summary>
		public virtual double Length {
			get {
				return 0;
			}
		}
		/// <summary>
		/// The base empty dimension carries no length and may always be dropped.
		/// </summary>
		public virtual bool IsDiscardable {
			get {
				return true;
			}
		}
		/// <summary>
		/// Клонирует.
		/// </summary>
		/// <returns>Клон.</returns>
		public virtual Dimension Clone() {
			// Every call returns a new instance, so clones and None never share state.
			return new Dimension();
		}
		public virtual bool ReferencesLabelEnd() {
			return false;
		}
		public virtual bool ReferencesBodyStart() {
			return false;
		}
		/// <summary>
		/// Выбирает какой из классов создать на основе атрибутов.
		/// </summary>
		/// <param name="value">Атрибуты.</param>
		/// <param name="type">Тип размера интервала.</param>
		/// <returns>Созданный объект.</returns>
		public static Dimension Create(ValueAttribute value, DimensionType type) {
			// Any type not listed, including Space, builds a SpaceLength; a value that is not a
			// LengthRangeAttribute2 becomes null and is treated as a fixed None space.
			switch(type) {
				case DimensionType.Empty:
					return new Dimension();
				case DimensionType.Indent:
					return new IndentLength(value, 0);
				case DimensionType.Margin:
					return new MarginLength(value, 0);
				default:
					return new SpaceLength(value as LengthRangeAttribute2, FuzzyNumber.None);
			}
		}
		/// <summary>
		/// Создает интервал с заданным значением.
		/// </summary>
		/// <param name="space">Длина объекта.</param>
		/// <returns>Созданный объект.</returns>
		public static Dimension Create(FuzzyNumber space) {
			return new SpaceLength(null, space);
		}
		/// <summary>
		/// Пустое значение. Ноль.
		/// </summary>
		public static Dimension None {
			// A new object each time rather than a shared instance, so a caller may change it
			// freely.
			get {
				return new Dimension();
			}
		}
		/// <summary>
		/// Инициализация интервала. Базовая реализация ничего не делает.
		/// </summary>
		/// <param name="context">Контекст.</param>
		/// <param name="parentSize">Размер родительского объекта.</param>
		/// <param name="conditionalLength">Длина интервала замены. Если атрибут задан как conditional, то используется этот параметр.</param>
		/// <param name="progress">Отчет о выполнении. В него добавляются ошибки во время работы.</param>
		public virtual void Init(ResolveContext context, double parentSize, double conditionalLength, ProgressTracker progress) {
		}
		/// <summary>
		/// Инициализация интервала. Базовая реализация ничего не делает.
		/// </summary>
		/// <param name="context">Контекст.</param>
		/// <param name="parent">Родительский объект.</param>
		/// <param name="name">Имя свойства.</param>
		/// <param name="conditionalLength">Длина интервала замены. Если атрибут задан как conditional, то используется этот параметр.</param>
		/// <param name="progress">Отчет о выполнении. В него добавляются ошибки во время работы.</param>
		public virtual void Init(ResolveContext context, Area parent, Area name, double conditionalLength, ProgressTracker progress) {
		}
		/// <summary>
		/// Интервал отступа.
		/// </summary>
		private class IndentLength:Dimension {
			private ValueAttribute attribute;
			private double length;
			public IndentLength(ValueAttribute attribute, double length) {
				this.attribute=attribute;
				this.length=length;
			}
			public override double Length {
				get {
					return length;
				}
			}
			public override bool IsDiscardable {
				get {
					return false;
				}
			}
			/// <summary>
			/// Тип интервала.
			/// </summary>
			public override DimensionType Type {
				get {
					return DimensionType.Indent;
				}
			}
			public override Dimension Clone() {
				return new IndentLength(attribute, length);
			}
			/// <summary>
			/// Инициализация интервала. Просто вычисляет его размер и записывает в поле.
			/// </summary>
			/// <param name="context">Контекст.</param>
			/// <param name="parentSize">Размер родительского объекта.</param>
			/// <param name="conditionalLength">Длина интервала замены. Если атрибут задан как conditional, то используется этот параметр.</param>
			/// <param name="progress">Отчет о выполнении. В него добавляются ошибки во время работы.</param>
			public override void Init(ResolveContext context, double parentSize, double conditionalLength, ProgressTracker progress) {
				// Indents have no conditional form, so conditionalLength is ignored here.
				length=attribute.ToLength(context, parentSize).Value;
				if(double.IsNaN(length)) {
					if(progress!=null) progress.Warnings.Add(new Dalronia.Core.Warning("Invalid indent width.", "FO", context.GetValue()));
					length=0;
				}
			}
			/// <summary>
			/// Инициализация интервала. Просто вычисляет его размер и записывает в поле.
			/// </summary>
			/// <param name="context">Контекст.</param>
			/// <param name="parent">Родительский объект.</param>
            /// <param name="name">Имя свойства.</param>
			/// <param name="conditionalLength">Длина интервала замены. Если атрибут задан как conditional, то используется этот параметр.</param>
			/// <param name="progress">Отчет о выполнении. В него добавляются ошибки во время работы.</param>
			public override void Init(ResolveContext context, Area parent, Area name, double conditionalLength, ProgressTracker progress) {
				length=attribute.ToLength(context, parent, name).Value;
				if(double.IsNaN(length)) {
					if(progress!=null) progress.Warnings.Add(new Dalronia.Core.Warning("Invalid indent value.", "FO", context.GetValue()));
					length=0;
				}
			}
			public override bool ReferencesLabelEnd() {
				// Tells whether the indent expression calls label-end, letting callers resolve it
				// after list label and body positions are known.
				return attribute!=null&&References(attribute, labelEndCall);
			}
			public override bool ReferencesBodyStart() {
				return attribute!=null&&References(attribute, bodyStartCall);
			}
			/// <summary>
			/// Built once and shared by all indents, and used only as reference patterns for
			/// References.
			/// </summary>
			private static FunctionCall labelEndCall=new FunctionCall(BuiltinFunctions.FunctionNames.NameTable["label-end"], null);
			private static FunctionCall bodyStartCall=new FunctionCall(BuiltinFunctions.FunctionNames.NameTable["body-start"], null);
			/// <summary>
			/// Whether the expression calls the pattern's function anywhere: in a call's arguments, or
			/// either operand of an operation, or an item of a composite value.
			/// </summary>
			private static bool References(ValueAttribute value, FunctionCall pattern) {
				FunctionCall call=value as FunctionCall;
				if(call!=null) {
					if(Equals(call.Name, pattern.Name)) return true;
					if(call.Arguments!=null) foreach(ValueAttribute argument in call.Arguments) if(argument!=null&&References(argument, pattern)) return true;
					return false;
				}
				BinaryExpression operation=value as BinaryExpression;
				if(operation!=null) return (operation.Left!=null&&References(operation.Left, pattern))||(operation.Right!=null&&References(operation.Right, pattern));
				CompositeExpression composite=value as CompositeExpression;
				if(composite!=null&&composite.Items!=null) foreach(ValueAttribute item in composite.Items) if(item!=null&&References(item, pattern)) return true;
				return false;
			}
		}
	}
}
