/*
 * Models positions within multi-stream content. The abstract Position holds a content element and
 * a length, and builds its layout through the element's tree. CompositePosition keeps one child
 * PositionInfo per Tag, created from the builder's tag map. It answers content, completeness and
 * overlap questions by combining its children with its own open-end flag. Apply passes each
 * child's generated content to the matching child of another composite, or to null.
 */
using System;
using System.Collections.Generic;
using CellLayout = Dalronia.Formatting.Layout.CellLayout;
using ChildMap = Dalronia.Collections.ChainedDictionary<Dalronia.Tag, Dalronia.Formatting.Contents.Positions.PositionInfo>;
using ContentEntry = System.Collections.Generic.KeyValuePair<Dalronia.Tag, Dalronia.Formatting.Contents.ContentElement>;
using ChildEntry = System.Collections.Generic.KeyValuePair<Dalronia.Tag, Dalronia.Formatting.Contents.Positions.PositionInfo>;

namespace Dalronia.Formatting.Contents.Positions
{
	using LayoutContext = Dalronia.Formatting.LayoutState;
	using ValueComparer = Dalronia.Utils;
  /// <summary>
  /// Представляет положение в множественном потоке контента.
  /// </summary>
  public abstract class Position : ICloneable<Position>, ICloneable
  {
    /// <summary>
    /// Наполнение
    /// </summary>
    protected readonly ContentElement element;
    /// <summary>
    /// Протяженность
    /// </summary>
    protected double length;

    /// <summary>
    /// определяет, есть ли сгенеренный контент
    /// </summary>
    public abstract bool HasContent { get; }
    /// <summary>
    /// определяет, сгенерирован ли весь контент
    /// </summary>
    public abstract bool IsComplete { get; }

    /// <summary>
    /// добавляет указанную позицию
    /// </summary>
    /// <param name="limit">Добавляемая позиция</param>
    public abstract void Append( Position limit );

    /// <summary>
    /// переносит сгенеренный контент на целевой множественный контент
    /// </summary>
    /// <param name="target">множественный контент-приемник</param>
    public abstract void Apply( Position target );

    /// <summary>
    /// Выполняет дополнительное глубокое копирование объекта.
    /// </summary>
    /// <returns>Копию позиции.</returns>
    public abstract Position Clone();

    /// <summary>
    /// определяет, выходит ли позиция за указанную границу
    /// </summary>
    public abstract bool Overlaps( Position limit );

    /// <summary>
    /// The composite override only throws, so any result and remainder must come from other
    /// subclasses.
    /// </summary>
    public abstract Position Next( Position limit, out Position remainder, LayoutContext context );

    /// <summary>
    /// Создает новую позицию
    /// </summary>
    /// <param name="element">Наполнение</param>
    protected Position( ContentElement element )
    {
      this.element = element;
    }

    /// <summary>
    /// Возвращает или задает протяженность
    /// </summary>
    public double Length
    {
      get
      {
        return length;
      }

      set
      {
        length = value;
      }
    }

    public ContentElement Element
    {
      get
      {
        return element;
      }
    }

    public virtual CellLayout Resolve( CellLayout parent, LayoutContext context )
    {
      // Virtual, so subclasses can replace the default, which passes this position and the
      // element's kind to the element tree's BuildLayout.
      return element.Tree.BuildLayout( element, parent, context, this, element.Kind );
    }

    /// <summary>
    /// The non-generic ICloneable call forwards to the typed Clone, so both interfaces return the
    /// same copy.
    /// </summary>
    object ICloneable.Clone()
    {
      return Clone();
    }
  }

  public class CompositePosition : Position
  {
    /// <summary>
    /// The copy constructor copies this reference, so a clone shares the builder with its source.
    /// </summary>
    internal ContentBuilder builder;

    private readonly ChildMap children;
    /// <summary>
    /// An open end makes the position incomplete and overlapping no matter what the children
    /// report.
    /// </summary>
    internal bool hasOpenEnd;

    protected CompositePosition( CompositePosition other )
      : base( other.element )
    {
      builder = other.builder;

      // Children go through ValueComparer.Clone, while the builder and element are carried over as
      // references.
      children = ValueComparer.Clone( other.children );
      hasOpenEnd = other.hasOpenEnd;
    }

    public CompositePosition( ContentBuilder builder )
      : base( builder.source )
    {
      this.builder = builder;
      // The map is sized to the tag map and gets one child per tag, each built by the builder's
      // context from that tag's content element.
      children = new ChildMap( builder.tagMap.Count );
      foreach( ContentEntry entry in builder.tagMap )
      {
        children.Add( entry.Key, builder.context.CreatePosition( entry.Value ) );
      }
    }

    /// <summary>
    /// Always false.
    /// </summary>
    public bool IsLocked
    {
      get
      {
        return false;
      }
    }

    public ChildMap Children
    {
      get
      {
        return children;
      }
    }

    public override bool HasContent
    {
      get
      {
        // True as soon as any child has content; an empty map gives false.
        foreach( PositionInfo child in children.Values )
        {
          if( child.HasContent )
          {
            return true;
          }
        }

        return false;
      }
    }

    public override bool IsComplete
    {
      get
      {
        // Wrap children are skipped. For example, with one incomplete Wrap child, one complete
        // child and no open end, the result is true.
        foreach( PositionInfo child in children.Values )
        {
          if( !child.Wrap && !child.IsComplete )
          {
            return false;
          }
        }

        return !hasOpenEnd;
      }
    }

    public override void Append( Position limit )
    {
      // A composite position does not accept appended limits.
      throw new InvalidOperationException();
    }

    public override void Apply( Position target )
    {
      CompositePosition composite = target as CompositePosition;

      if( composite != null )
      {
        foreach( ChildEntry pair in children )
        {
          // Children are paired by tag, so the target is expected to hold the same tags.
          pair.Value.Apply( composite.children[pair.Key] );
        }
      }
      else
      {
        foreach( ChildEntry pair in children )
        {
          // Against a non-composite target, each child applies to null and the open end is closed.
          // The composite branch above leaves hasOpenEnd unchanged.
          pair.Value.Apply( null );
        }
        hasOpenEnd = false;
      }
    }

    public override Position Clone()
    {
      return new CompositePosition( this );
    }

    public override bool Overlaps( Position limit )
    {
      CompositePosition composite = limit as CompositePosition;
      if( composite != null )
      {
        foreach( ChildEntry pair in children )
        {
          // Wrap children never count as overlapping.
          if( !pair.Value.Wrap && pair.Value.Overlaps( composite.children[pair.Key] ) )
          {
            return true;
          }
        }

        // With no overlapping child, only an open end against a closed limit overlaps. An open end
        // against an open limit does not.
        return hasOpenEnd && !composite.hasOpenEnd;
      }

      // A non-composite limit is treated as null for every child.
      foreach( PositionInfo child in children.Values )
      {
        if( !child.Wrap && child.Overlaps( null ) )
        {
          return true;
        }
      }
      return hasOpenEnd;
    }

    public override Position Next( Position limit, out Position remainder, LayoutContext context )
    {
      // Always throws.
      throw new InvalidOperationException();
    }
  }
}
