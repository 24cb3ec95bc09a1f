namespace WelmeRa.Components
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    //------------------------------------------------------------
    // Clase TextBoxValidator
    //------------------------------------------------------------

    /// <summary>
    /// Esta clase validará el contenido de un TextBox según las reglas establecidas
    /// y mostrará los símbolos de información o error según dicha validación
    /// </summary>
    public sealed class TextBoxValidator
    {
        //------------------------------------------------------------

        #region Constantes

        /// <summary>Tamaño del símbolo a mostrar</summary>
        private const int SIZE_ICON = 16;

        /// <summary>Ruta para acceder al símbolo representativo de "Info"</summary>
        private const string PATH_ICON_INFO =
            "WelmeRa.Resources.ErrorProvider.Info.ico";

        /// <summary>Ruta para acceder al símbolo representativo de "Error"</summary>
        private const string PATH_ICON_ERROR =
            "WelmeRa.Resources.ErrorProvider.Error.ico";

        /// <summary>Separación entre el icono y el objeto asociado</summary>
        private const int ICON_PADDING = 2;

        #endregion

        //------------------------------------------------------------

        #region Variables miembro

        /// <summary>ErrorProvider para mostrar iconos informativos</summary>
        private ErrorProvider infoProvider = new ErrorProvider();

        /// <summary>ErrorProvider para iconos de información de error</summary>
        private ErrorProvider errorProvider = new ErrorProvider();

        #endregion

        //------------------------------------------------------------

        /// <summary>
        /// Constructor
        /// </summary>
        public TextBoxValidator()
        {
            // Recupera las imágenes
            Assembly assembly = Assembly.GetExecutingAssembly();

            // Configura el infoProvider
            infoProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            // GetManifestResourceStream returns null when the resource name does not match an
            // embedded file, and the Icon constructor then fails. The names must match the
            // embedded icon paths.
            infoProvider.Icon = new Icon(
                assembly.GetManifestResourceStream(PATH_ICON_INFO)
            );

            // Configura el errorProvider
            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            // The two providers keep separate icons, so a text box can show info or error
            // independently.
            errorProvider.Icon = new Icon(
                assembly.GetManifestResourceStream(PATH_ICON_ERROR)
            );
        }

        //------------------------------------------------------------

        #region Públicos

        /// <summary>
        /// Asigna un "validator" a un "TextBox"
        /// </summary>
        /// <param name="textBox">TextBox al que se le asociará el "Validator"</param>
        /// <param name="validator">Validador a asociar al "TextBox"</param>
        public void SetValidator(TextBox textBox, TextValidator validator)
        {
            // Comprueba que los argumentos sean no nulos
            if (textBox == null || validator == null) { return; }
            
            // Da formato a los controles
            infoProvider.SetIconAlignment(
                textBox, ErrorIconAlignment.MiddleRight
            );
            // Both providers use the same alignment and padding, so the info and error icons
            // appear in the same spot.
            infoProvider.SetIconPadding(textBox, ICON_PADDING);

            errorProvider.SetIconAlignment(
                textBox, ErrorIconAlignment.MiddleRight
            );
            // The icon sits 2 pixels to the right of the middle of the text box.
            errorProvider.SetIconPadding(textBox, ICON_PADDING);

            // Asocia la clase Validator la Control.Tag, vincula dicha clase
            // al evento KeyPress del control -- en realidad, sólo nos hace
            // falta la última parte, ya que la siguiente línea nos permite
            // comprobar que los datos sean válidos en todo momento mientras
            // se va escribiendo, pero no vamos a comprobar las cosas de este
            // modo, sino que vamos a validar por defecto todos los controles
            // en el evento Click del botón Aceptar
            textBox.Tag = validator;

            // Key filtering is opt-in: only validators that implement ITextValidatorKeyPress see
            // keystrokes.
            if (validator is ITextValidatorKeyPress) {
                // Handlers are added on every call, so calling SetValidator twice for one text box
                // attaches them twice.
                textBox.KeyPress +=
                    new KeyPressEventHandler(
                        ((ITextValidatorKeyPress)validator).OnKeyPress
                    );
            }

            // Finalmente, vincula al evento TextChanged el evento propio para
            // mostrar los "iconos" de información o de error
            textBox.TextChanged +=
                new EventHandler(TextBoxOnTextChanged);

            // The box is checked once immediately, so the icon matches the initial text before any
            // typing.
            TextBoxOnTextChanged(textBox, EventArgs.Empty);
        }

        #endregion

        #region Privados

        /// <summary>
        /// Comprueba si los datos del contenido del TextBox son coherentes con
        /// la representación que queremos de los mismos
        /// </summary>
        /// <param name="obj">TextBox asociado al evento</param>
        /// <param name="ea">Argumentos de lectura</param>
        private void TextBoxOnTextChanged(Object obj, EventArgs ea) {
            // Any other sender type fails this cast; the handler is only attached to TextBox
            // instances.
            TextBox textBox = (TextBox)obj;

            // A Tag replaced after SetValidator turns off the icons silently, without an error.
            if (!(textBox.Tag is TextValidator)) { return ; }

            TextValidator validator = (TextValidator)textBox.Tag;
            
            // Comprueba los datos contenidos en el TextBox 
            if (validator.Valid(textBox.Text))
            {
                // Si hay que mostrar algún mensaje de
                // información, lo muestra y retorna...
                infoProvider.SetError(textBox, validator.InfoText);
                // A null message clears that provider's icon, so only one of the two icons is
                // shown at a time.
                errorProvider.SetError(textBox, null);
            }
            else
            {
                // En caso contrario, es porque los datos
                // no son correctos, muestra el error...
                infoProvider.SetError(textBox, null);
                // Invalid text swaps the icons: the info icon is cleared and ErrorText is shown
                // instead.
                errorProvider.SetError(textBox, validator.ErrorText);
            }
        }

        #endregion

        //------------------------------------------------------------

        #region Públicos
        
        /// <summary>
        /// Valida los datos, si son incorrectos retorna false,
        /// en caso contrario retorna "verdadero"
        /// </summary>
        /// <param name="ctrl">
        /// Control añadido en el formulario de validación
        /// </param>
        /// <returns>
        /// True si los datos contenidos en el control tienen el formato
        /// adecuado, False en caso contrario
        /// </returns>
        public bool Validate(Control ctrl) {
            // The 'is' test is already false for null, so the explicit null check is redundant. A
            // control without a validator counts as valid.
            if (ctrl.Tag != null && ctrl.Tag is TextValidator &&
                !((TextValidator)ctrl.Tag).Valid(ctrl.Text)
            )
            {
                // Only this control is checked; child controls are not. Use ValidateAll for a
                // whole form.
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Valida todos los datos, si son incorrectos devuelve el mensaje de error
        /// y retorna false, en caso contrario retorna "verdadero"
        /// </summary>
        /// <param name="ctrl">
        /// Control, con sus subcontroles, añadido en el formulario de validación
        /// </param>
        /// <param name="message">
        /// Mensaje de error del primer control con datos incorrectos
        /// </param>
        /// <returns>
        /// True si los datos contenidos en los controles tienen el formato
        /// adecuado, False en caso contrario
        /// </returns>
        public bool ValidateAll(Control ctrl, ref string message)
        {
            // A parent is checked before its children, so the reported message comes from the
            // first invalid control in depth-first order.
            if (ctrl.Tag != null && ctrl.Tag is TextValidator &&
                !((TextValidator)ctrl.Tag).Valid(ctrl.Text)
            )
            {
                // message is changed only on failure; on success it keeps whatever the caller
                // passed in.
                message = ((TextValidator)ctrl.Tag).ErrorText;
                return false;
            }

            // Si el control tiene subcontroles, procesa cada subcontrol contenido
            // con recursividad
            if (ctrl.Controls.Count > 0)
            {
                // Children are visited in Controls order, which is the order the controls were
                // added to their parent.
                foreach(Control subCtrl in ctrl.Controls)
                {                    
                    // Recursion stops at the first failure, so later controls are not validated at
                    // all.
                    if (!ValidateAll(subCtrl, ref message))
                    {
                        return false;
                    }
                }
            }

            // En caso contrario, retorna true
            return true;
        }

        #endregion
    }
}
