using System;

namespace Dalronia.Controls.Configuration
{
  /// <summary>
  /// Базовый пользовательский элемент, подключаемый к состоянию приложения
  /// </summary>
  public class ConfigurationControlBase : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Интерфейс доступа к состоянию приложения
    /// </summary>
    protected Dalronia.Publisher.PublisherSection publication;
    protected bool isSuppressed = false;

    /// <summary>
    /// Событие, вызываемое методом RaiseClicked
    /// </summary>
    public event EventHandler Clicked
    {
      add
      {
        clicked += value;
      }

      remove
      {
        clicked -= value;
      }
    }
    /// <summary>
    /// Starting with a no-op delegate means clicked is not null while that delegate is still
    /// attached, so RaiseClicked calls it without a check.
    /// </summary>
    private EventHandler clicked = new EventHandler( (sender, e) => { } );

    /// <summary>
    /// Создает новый пользовательский элемент
    /// </summary>
    public ConfigurationControlBase()
    {
    }

    /// <summary>
    /// Создает новый пользовательский элемент, подключенный к состоянию приложения
    /// </summary>
    public ConfigurationControlBase( Dalronia.Publisher.PublisherSection publication )
    {
      // Stays null when the parameterless constructor is used, so derived classes must allow for
      // that.
      this.publication = publication;
    }

    /// <summary>
    /// Вызывает событие Clicked
    /// </summary>
    protected void RaiseClicked()
    {
      clicked( this, System.EventArgs.Empty );
    }

    /// <summary>
    /// Переопределяется в наследниках; в базовом классе ничего не делает
    /// </summary>
    public virtual void ApplyLayout()
    {
    }
  }
}
