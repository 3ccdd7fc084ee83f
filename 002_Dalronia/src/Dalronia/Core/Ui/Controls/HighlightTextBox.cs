using System;
using System.Windows.Forms;
using Dalronia.Dialogs;

namespace Dalronia.Core.Ui.Controls
{
  /// <summary>
  /// Текстовое поле, отображающее текст и цвета схемы оформления в зависимости от наличия фокуса
  /// </summary>
  public class HighlightTextBox : TextBox
  {
    private System.ComponentModel.IContainer components;

    private ThemeStyle scheme;
    private bool isUpdating = false;

    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) )
      {
        components.Dispose();
      }

      base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion

    /// <summary>
    /// Создает новый элемент управления
    /// </summary>
    public HighlightTextBox()
    {
      InitializeComponent();
      InitializeState();
      AttachHandlers();
    }

    /// <summary>
    /// Инициализирует состояние элемента управления
    /// </summary>
    private void InitializeState()
    {
      // The scheme takes the control's colours as they are at construction, so colours set later
      // in the designer are not part of it.
      scheme = new ThemeStyle( ForeColor, ForeColor, BackColor, System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.LightPink ), ForeColor,
        System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.LightGray ) );
    }

    /// <summary>
    /// Дополнительная инициализация
    /// </summary>
    private void AttachHandlers()
    {
      // Enter/GotFocus and Leave/LostFocus both fire on each focus change, so the handler runs
      // more than once; it reads Focused each time, so repeated calls give the same result.
      Enter += this.OnFocusChanged;
      Leave += this.OnFocusChanged;
      GotFocus += this.OnFocusChanged;
      LostFocus += this.OnFocusChanged;
      TextChanged += this.HandleTextChanged;

      // The subscription ties the scheme's lifetime to this control, since the scheme holds a
      // reference back to it.
      Scheme.Changed += new ThemeStyle.ChangedHandler( OnSchemeChanged );
    }

    /// <summary>
    /// Обновляет состояние при получении/потере фокуса
    /// </summary>
    /// <param name="sender">Источник</param>
    /// <param name="e">Параметры события</param>
    private void OnFocusChanged( object sender, EventArgs e )
    {
      ThemeStyle.StateKind state = Focused ? ThemeStyle.StateKind.Focused : ThemeStyle.StateKind.Unfocused;
      // Setting Text raises TextChanged, so this flag keeps HandleTextChanged from writing the
      // scheme's own text back into the scheme.
      isUpdating = true;
      Text = scheme.GetText( state );
      BackColor = scheme.GetForeColor( state );
      ForeColor = scheme.GetBackColor( state );
      isUpdating = false;
    }

    /// <summary>
    /// Обновляет состояние при изменении текста
    /// </summary>
    /// <param name="sender">Источник</param>
    /// <param name="e">Параметры события</param>
    private void HandleTextChanged( object sender, EventArgs e )
    {
      // Only edits made while focused are stored as scheme text; programmatic updates made while
      // unfocused or during OnFocusChanged are ignored.
      if( !Focused || isUpdating )
      {
        return;
      }

      ThemeStyle.StateKind state = Focused ? ThemeStyle.StateKind.Focused : ThemeStyle.StateKind.Unfocused;
      scheme.Text = this.Text;
      BackColor = scheme.GetForeColor( state );
      ForeColor = scheme.GetBackColor( state );
    }

    /// <summary>
    /// Обновляет текст при изменении схемы оформления
    /// </summary>
    private void OnSchemeChanged()
    {
      // Only the text is reapplied here; the colours change on the next focus change or edit.
      Text = Scheme.GetText( Focused ? ThemeStyle.StateKind.Focused : ThemeStyle.StateKind.Unfocused );
    }

    /// <summary>
    /// Возвращает схему оформления элемента управления
    /// </summary>
    public ThemeStyle Scheme
    {
      get
      {
        return scheme;
      }
    }
  }
}
