namespace WelmeRa.Controls
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    //------------------------------------------------------------
    // Clase TrackBox
    //------------------------------------------------------------

    /// <summary>
    /// Esta clase implemente un "scroll bar" que puede ser usado como
    /// "barra de progreso"
    /// </summary>
    public sealed class TrackBox : PictureBox
    {
        //------------------------------------------------------------

        #region Delegados

        /// <summary>Delegado de SetText</summary>
        private delegate void SetTextDelegate(string text);

        #endregion

        //------------------------------------------------------------

        #region Constantes

        /// <summary>Nombre de la familia de fuentes</summary>
        private const string FONT_FAMILY_NAME = "Tahoma";

        /// <summary>Tamaño de la fuente a usar</summary>
        private const float FONT_SIZE = 8;

        #endregion

        //------------------------------------------------------------

        #region Eventos

        /// <summary>
        /// Debido a la autogeneración del código realizada por
        /// VisualStudio .NET  no puede generarse de forma automática
        /// la declaración del evento ValueChanged
        /// </summary>
        private EventHandler valueChangedEvent;

        /// <summary>
        /// Evento que indica que el valor del ScrollBar ha cambiado
        /// </summary>
        public event EventHandler ValueChanged {
            // The handler is kept in a private field so the Value setter can raise it directly.
            add { valueChangedEvent += value; }
            remove { valueChangedEvent -= value; }
        }

        #endregion

        //------------------------------------------------------------

        #region Variables miembro

        private bool editable = true;
        private double minimum = 0;
        private double maximum = 100;
        private double value = 0;
        /// <summary>
        /// Number of decimals kept by the Value getter and shown in Value and Percentage display
        /// modes.
        /// </summary>
        private ushort round = 2;
        private bool showBorder = true;
        private TrackBoxDisplayMode displayMode =
            TrackBoxDisplayMode.Message;

        /// <summary>Fuente empleada para dibujar la cadena</summary>
        private Font font;

        /// <summary>Bitmap emporal empleado en Paint</summary>
        private Bitmap bmpAux;

        #endregion

        //------------------------------------------------------------

        #region Propiedades de acceso

        /// <summary>Cadena a mostrar en el TrackBox</summary>
        public string Text
        {
            // The text lives in Control.Text, so TrackBox keeps no copy of its own.
            get { return base.Text; }
            // All writes go through SetText, so setting Text from a worker thread is marshalled to
            // the UI thread.
            set { SetText(value); }
        }

        /// <summary>
        /// Indica si se puede editar el estado del TrackBox
        /// desde la GUI
        /// </summary>
        public bool Editable
        {
            get { return editable; }
            set { editable = value; }
        }

        /// <summary>Valor mínimo del TrackBox</summary>
        public double Minimum
        {
            get { return minimum; }
            set
            {
                // Minimum is capped at the current maximum. Value is not re-clamped here, so it
                // may lie outside a newly narrowed range until it is next set.
                minimum = Math.Min(value, maximum);
                Invalidate();
                Update();
            }
        }

        /// <summary>Valor máximo del TrackBox</summary>
        public double Maximum
        {
            get { return maximum; }
            set
            {                
                // Maximum is floored at the current minimum, keeping minimum <= maximum. To widen
                // the range upward, set Maximum first.
                maximum = Math.Max(value, minimum);
                Invalidate();
                Update();
            }
        }

        /// <summary>Valor seleccionado en el TrackBox</summary>
        public double Value
        {
            // Reads are rounded to 'round' decimals; the field keeps full precision.
            get { return Math.Round(value, round); }
                
            set
            {
                // Si se ha cambiado el valor...
                if (this.value != value)
                {
                    // Establece el nuevo valor, dentro del logico
                    this.value = Math.Min(Math.Max(value, minimum), maximum);

                    // Obliga a repintar el control
                    Invalidate();
                    // Update forces the repaint to happen now, so the bar moves even during a long
                    // loop on the UI thread.
                    Update();
                }

                // En cualquier caso, dispara el evento
                if (valueChangedEvent != null)
                {
                    // The event fires on every assignment, even when the value did not change, so
                    // handlers must tolerate repeated identical values.
                    valueChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Indica si el valor numérico a mostrar en el centro
        /// del TrackBox es el MENSAJE (message), el PORCENTAJE (percentage),
        /// o el  VALOR NUMÉRICO RESULTANTE (value) O BIEN NO SE MUESTRA NADA (none)
        /// </summary>
        public TrackBoxDisplayMode DisplayMode
        {
            get { return displayMode; }
            set { displayMode = value; }
        }

        /// <summary>
        /// Número de posiciones decimales a mostrar cuando
        /// DisplayMode es "Value"
        /// </summary>
        public ushort Round
        {
            get { return round; }
            set { round = value; }
        }
        
        /// <summary>Indica si se muestra el borde alrededor del TrackBox</summary>
        public bool ShowBorder
        {
            get { return showBorder; }
            set { showBorder = value; }
        }        

        #endregion

        //------------------------------------------------------------

        /// <summary>
        /// Constructor
        /// </summary>
        public TrackBox()
        {
            // Aplica esta propiedad para asegurarnos
            // de que el control se redibuja en su totalidad cuando
            // sea necesario
            ResizeRedraw = true;
            
            // Crea las fuentes utilizadas para dibujar
            this.font = new Font(FONT_FAMILY_NAME, FONT_SIZE);
        }

        /// <summary>
        /// Establece el ScrollBar en su valor mínimo
        /// y con texto vacío
        /// </summary>
        public void Clear()
        {
            // This writes the field directly, so there is no clamp, no repaint and no ValueChanged
            // event. A minimum other than 0 can leave value outside the range.
            value = 0;
            Text = "";
        }

        /// <summary>
        /// Recupera la posición de pixel a la que correspondería el valor indicado
        /// </summary>
        /// <param name="val">Valor del que se desea conocer su posición equivalente</param>
        /// <returns>Posición de pixel equivalente</returns>
        private int PositionFromValue(double val)
        {
            // With Width = 101 and a range of 0..100, factor is 1, so each unit of value is one
            // pixel. A zero range gives factor 0, which avoids dividing by zero and maps every
            // value to pixel 0.
            double factor =
                (maximum == minimum) ?
                0.0F : (double)((double)(Width - 1) / (maximum - minimum));

            double offset = -factor * minimum;

            // A value at minimum maps to pixel 0, and a value at maximum maps to pixel Width - 1.
            return((int)Math.Round(val * factor + offset));
        }

        /// <summary>
        /// Recupera el valor correspondiente a la posición de pixel indicada
        /// </summary>
        /// <param name="pos">Posición de pixel de la que recuperar el valor equivalente</param>
        /// <returns>Valor equivalente</returns>
        private double ValueFromPosition(int pos)
        {
            // This inverts PositionFromValue. Width 1 gives factor 0 to avoid dividing by zero;
            // Width 0 is not guarded and gives a negative divisor.
            double factor =
                (Width == 1) ?
                0 : (double)(((double)(maximum - minimum)) / ((double)Width - 1));

            double offset = minimum;            
            // Pixel 0 gives minimum, and pixel Width - 1 gives maximum.
            return(pos * factor + offset);
        }

        /// <summary>
        /// Comprueba que la posición del mouse se encuentre
        /// sobre el control TrackBox
        /// </summary>
        /// <param name="mx">Posición X de pixel del mouse</param>
        /// <returns>Posición X corregida de pixel</returns>
        private int CorrectMousePosition(int mx)
        {
            // Clamping to [0, Width - 1] keeps a drag that leaves the control pinned at the ends
            // of the range.
            return(Math.Min(Math.Max(mx, 0), this.Width - 1));
        }

        /// <summary>
        /// Establece el nuevo texto a mostrar en el TrackBox
        /// </summary>
        /// <param name="text">Nuevo texto a mostrar en el TrackBox</param>
        private void SetText(string text)
        {                                                
            // Si este método se ha invocado desde un thread que no seaa el
            // principal, como puede ocurrir al cargar una imagen en un thread
            // secundario tendremos que crear un delegado para ejecutar este
            // mismo método desde el thread principal
            if (InvokeRequired)
            {               
                // BeginInvoke does not wait, so the caller returns before the text has actually
                // changed.
                BeginInvoke(new SetTextDelegate(SetText), new object[] { text });
                return;
            }         

            // Comprueba que los textos sean distintos
            if (base.Text == text) { return; }

            // Establece el nuevo texto
            base.Text = text;

            // Repinta el control
            Invalidate();
            // The repaint is skipped when the text did not change, because of the early return
            // above.
            Update();
        }

        /// <summary>
        /// Este método se ejecuta con cada pulsación de mouse
        /// </summary>
        /// <param name="mea">Argumentso del evento original</param>
        protected override void OnMouseDown(MouseEventArgs mea)
        {
            base.OnMouseDown(mea);

            // Da el foco al TrackBox -- es importante para revaluar las
            // regiones sobre las que se puede hacer "doble-click"
            this.Focus();

            // No puede modificarse el valor del TrackBox si así indica la propiedad
            if (!editable)
            {
                // Focus is taken before this check, so a read-only TrackBox still gets focus when
                // clicked.
                return;
            }

            // Si el botón de mouse pulsado es el botón izquierdo, actualiza el
            // valor del TrackBox
            if (mea.Button == MouseButtons.Left)
            {
                // A click jumps straight to the clicked position rather than stepping toward it.
                this.Value = ValueFromPosition(CorrectMousePosition(mea.X));
            }
        }

        /// <summary>
        /// Este método se ejecutará con cada movimiento de mouse
        /// </summary>
        /// <param name="mea">Argumentso del evento original</param>
        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);

            // No puede modificarse el valor del TrackBox si así indica la propiedad
            if (!editable)
            {
                // Dragging updates the value only while the left button is held down.
                return;
            }

            // Si el botón de mouse pulsado es el botón izquierdo, actualiza el
            // valor del TrackBox
            if (mea.Button == MouseButtons.Left)
            {
                // The value follows the pointer, clamped to the control's edges, and ValueChanged
                // is raised on each move.
                this.Value = ValueFromPosition(CorrectMousePosition(mea.X));
            }
        }

        /// <summary>
        /// Este método se invoca al cambiar el tamaño del control
        /// </summary>
        /// <param name="ea">Argumentos del evento original</param>
        protected override void OnResize(EventArgs ea)
        {
            // The off-screen bitmap is rebuilt at the new size, so it always matches Width ×
            // Height.
            base.OnResize(ea);

            // Si el bitmap auxiliar no es nulo, lo eliminamos
            if (bmpAux != null)
            {
                bmpAux.Dispose();
                // The reference is cleared so that a size of zero leaves it null, and OnPaint then
                // falls back to the base painting.
                bmpAux = null;
            }

            // Si el tamaño del control no es nulo, creamos de nuevo el
            // bitmap auxiliar de trabajo
            if ((Width > 0) && (Height > 0))
            {
                // A zero width or height would make the Bitmap constructor throw, so none is
                // created in that case.
                bmpAux = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
            }
        }

        /// <summary>
        /// Este método se invoca al redibujar el control
        /// </summary>
        /// <param name="pea">Argumentos del evento original</param>
        protected override void OnPaint(PaintEventArgs pea)
        {            
            // Si el bitmap auxiliar de trabajo es nulo, invoca el método base
            // y retorna -- éste método se ejecutará de nuevo una vez creado
            // el bitmap auxiliar
            if (bmpAux == null)
            {
                // Until a resize has created the bitmap, only the base painting happens.
                base.OnPaint(pea);
                return;
            }

            // Calcula la posición de pixel correspondiente al valor del TrackBox
            int pos = PositionFromValue(Value);

            // Gráficos del TrackBox
            Rectangle rc0 = Rectangle.Empty;
            // rc0 is the filled part, left of pos; rc1 is the empty part, from pos to the right
            // edge.
            Rectangle rc1 = Rectangle.Empty;

            // Si hay que mostrar un borde alrededor del TrackBox
            // define los dos rectángulos "descontando" los píxels del borde
            if (showBorder)
            {
                // With a border, both parts start at pixel 1 so the frame drawn later is not
                // covered.
                rc0 = new Rectangle(1, 1, pos, Height - 1);
                rc1 = new Rectangle(pos, 1, Width - pos, Height - 1);
            }

            // Si no hay que mostrar ningún borde, no "descuenta" ningún píxel
            // de los rectángulos
            else
            {
                rc0 = new Rectangle(0, 0, pos, Height);
                // Without a border, the empty part is one pixel wider than the remaining width.
                // This covers the rounding of pos up to Width - 1.
                rc1 = new Rectangle(pos, 0, Width - pos + 1, Height);
            }

            string str = "";
            if (displayMode == TrackBoxDisplayMode.Message)
            {
                // In Message mode the caption is the Text property, not the number.
                str = this.Text;
            }
            else
            {
                // Every mode other than Message shows the rounded number. In None mode this string
                // is built but never drawn.
                str = Convert.ToString(Math.Round(Value, round));
            }
            
            if (displayMode == TrackBoxDisplayMode.Percentage)
            {
                // Percentage mode only adds a suffix and does not rescale: with a range of 0..1,
                // 0.5 shows as "0.5 %".
                str += " %";
            }

            // Placeholder para el tamaño de la cadena
            SizeF size = SizeF.Empty;

            // Placeholder para la posición de la cadena
            PointF pt = PointF.Empty;

            // Si procede, calcula el tamaño requerido por la cadena
            // y su offset para mostrarla centrada horizontal y verticalmente
            if (displayMode != TrackBoxDisplayMode.None)
            {
                // Calcula el tamaño de la cadena a mostrar
                size = pea.Graphics.MeasureString(str, font, 1000);

                // A message is left-aligned 2 pixels in. Numbers are centred: on a 100-pixel
                // control, a 30-pixel string starts at 35.
                float offsetX =
                    (displayMode == TrackBoxDisplayMode.Message) ?
                    2 : (Width - size.Width) / 2;

                // The text is centred vertically in every mode.
                pt = new PointF(offsetX, (Height - size.Height) / 2);
            }

            // Gráficos para el cálculo del trozo de "scrolled"
            Graphics g = Graphics.FromImage(bmpAux);
            // The text is drawn twice, once over each part, and each copy is clipped to its own
            // rectangle. This way the text switches colour exactly where the bar ends.
            g.FillRectangle(
                Enabled ? SystemBrushes.Highlight : SystemBrushes.ControlDark, rc0
            );
            
            // Dibuja la cadena
            if (displayMode != TrackBoxDisplayMode.None)
            {
                g.DrawString(str, font, SystemBrushes.HighlightText, pt);
            }
            
            // Only the rc0 area of the bitmap is copied to the screen, so the highlight-coloured
            // text shows only over the filled part.
            pea.Graphics.DrawImage(bmpAux, rc0, rc0, GraphicsUnit.Pixel);

            // This paints over the same bitmap, replacing what was drawn for rc0 within rc1 before
            // the second copy of the text is drawn.
            g.FillRectangle(
                showBorder ? SystemBrushes.Window : SystemBrushes.Control, rc1
            );

            // Dibuja la cadena
            if (displayMode != TrackBoxDisplayMode.None)
            {
                // When the control is disabled, both the fill and the text use ControlDark.
                g.DrawString(
                    str, font, Enabled ? SystemBrushes.WindowText :
                    SystemBrushes.ControlDark, pt
                );
            }
            
            // Copying rc1 last completes the picture; areas outside rc0 and rc1 are never copied.
            pea.Graphics.DrawImage(bmpAux, rc1, rc1, GraphicsUnit.Pixel);

            // Dibuja el borde alrededor del TrackBox
            if (showBorder)
            {
                // pen0 is disposed nowhere here, since SystemPens are shared by the system.
                Pen pen0 = (Enabled) ?
                    SystemPens.ControlDarkDark : SystemPens.ControlDark;

                // The outer rectangle is drawn at half opacity; the solid lines below cover its
                // edges but not its corners, which softens the corners.
                Pen pen1 = new Pen(Color.FromArgb(128, pen0.Color));
                // The pen is created for this one paint call and disposed right after use.
                pea.Graphics.DrawRectangle(pen1, 0, 0, Width - 1, Height - 1);
                pen1.Dispose();

                // The lines stop one pixel short of each corner, leaving only the faded corner
                // pixels.
                pea.Graphics.DrawLine(pen0, 1, 0, Width - 2, 0);
                pea.Graphics.DrawLine(pen0, 1, Height - 1, Width - 2, Height - 1);
                pea.Graphics.DrawLine(pen0, 0, 1, 0, Height - 2);
                pea.Graphics.DrawLine(pen0, Width - 1, 1, Width - 1, Height - 2);
            }

            // Elimina temporales
            g.Dispose();
        }

        /// <summary>
        /// Elimina los objetos gráficos creados para la
        /// aplicación
        /// </summary>
        /// <param name="disposing">Indica si se está realizando una destrucción
        /// "verdadera" o sólo se está llamand a IDisposable.Dispose</param>
        protected override void Dispose(bool disposing)
        {           
            // Comprueba si hay que eliminar los temporales
            if (disposing)
            {
                // The font and bitmap belong to this control, so they are released only on an
                // explicit dispose.
                if (font != null) { font.Dispose(); }
                // bmpAux is not set to null here, so a paint after dispose would use a disposed
                // bitmap.
                if (bmpAux != null) { bmpAux.Dispose(); }
            }

            // Pasa el control a la clase base
            base.Dispose(disposing);
        }
    }
}
