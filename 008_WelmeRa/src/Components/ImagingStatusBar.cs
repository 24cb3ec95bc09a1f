namespace WelmeRa.Components
{
    using WelmeRa.Controls;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    
    //------------------------------------------------------------
    // Clase ImagingStatusBar
    //------------------------------------------------------------

    /// <summary>
    /// Esta clase implementa una barra de estado personalizada
    /// adecuada para Imaging
    /// </summary>
    public sealed class ImagingStatusBar : StatusBar, IAvailable
    {
        //------------------------------------------------------------

        #region Delegados

        /// <summary>
        /// Para invocar desde otros threads el método Clear
        /// </summary>
        private delegate void ClearDelegate();

        /// <summary>Delegado de BeginUpdate</summary>
        private delegate void BeginUpdateDelegate();

        /// <summary>Delegado de EndUpdate</summary>
        private delegate void EndUpdateDelegate();

        #endregion

        //------------------------------------------------------------

        #region Constantes

        /// <summary>Nombre de la familia de fuentes</summary>
        private const string FONT_FAMILY_NAME = "Tahoma";

        /// <summary>Tamaño de la fuente a usar</summary>
        private const float FONT_SIZE = 8;

        /// <summary>Anchura del panel de información</summary>
        private const int WIDTH_PANEL_INFO = 192;

        /// <summary>Anchura del panel de posición</summary>
        private const int WIDTH_PANEL_POS = 64;

        /// <summary>Tamaño del rectángulo empleado por el sizing grip</summary>
        private const int SIZE_SIZING_GRIP = 16;

        #endregion

        //------------------------------------------------------------

        #region Variables miembro
        
        // Referencias a los paneles estándar de la barra de estado
        private StatusBarPanel msgPanel;
        /// <summary>
        /// The panels are kept in fields so the properties and OnDrawItem can tell them apart by
        /// reference.
        /// </summary>
        private StatusBarPanel infoPanel;
        /// <summary>
        /// posPanel is the last panel; OnDrawItem trims 3 pixels from its frame width instead of 1.
        /// </summary>
        private StatusBarPanel posPanel;
                        
        // TrackBox, estilo porcentaje, que muestra el panel "mensaje"
        private TrackBox trackBox;

        #endregion

        //------------------------------------------------------------

        #region Variables miembro de uso privado

        // Indica si los gráficos deben actualizarse o no -- mientras
        // se estén cambiando los valores de los paneles no queremos
        // que se actualicen los gráficos para evitar el parpadeo característico
        // del control, por lo que la clase intenta suspende la actualización
        // mientras se invoca a los métodos que están necesitados de un rendimiento
        // crítico -- NO OLVIDAR LLAMAR A "EndUpdate" AL CONCLUIR LAS TAREAS

        private bool suspended; // False por defecto

        // Mono's StatusBar also draws owner-draw panels itself, with other bounds: only the
        // calls from OnPaint place the TrackBox, or its bounds swing and the bar repaints forever.
        private bool painting;

        #endregion

        //------------------------------------------------------------

        #region Variables miembro -- propiedades de acceso

        // Indica si la barra de estado va a ser visible o no

        private bool available = true;
        /// <summary>
        /// Hiding the bar through Available also sets Visible, so the two never disagree when set
        /// this way.
        /// </summary>
        public bool Available
        {
            get { return(available); }

            // Cuando establezcamos esta propiedad a falso
            // "ocultaremos" el control
            set
            {
                available = value;
                // Visible changes layout in the parent form, while Available alone would not.
                Visible = value;
            }
        }

        #endregion

        #region Variables miembro -- propiedades de acceso

        /// <summary>Porcentaje recorrido por la aplicación</summary>
        public int Percentage
        {
            // The value is truncated to int, so 99.6 reads as 99.
            get { return((int)trackBox.Value); }
            set
            {
                // Comprueba que el valor sea distinto
                if (trackBox.Value == value) { return; }

                // Establece el valor en el TrackBox
                trackBox.Value = (double)value;

                // Obliga a repintar el contenido del TrackBox a no
                // ser que tengamos la actualización "suspendida"
                // mientras se ejecuta una operación -- hay que
                // recordar hace EndUpdate al final de la operación

                // Nota: funciona relativamente bien, parece que mientras
                // esté activado "suspended", existe cierta optimización interna
                // que hace que se produzcan muy pocos repintados del control
                // TrackBox cuando en realidad estamos invocando un gran número
                // de veces -- es decir que reducimos el parpadeo, pero aún
                // se producen cortes -- en fin, el sacrificio de velocidad
                // por calidad visual es inevitable...
                if (suspended) { return; }
                // This repaints only the TrackBox and not the whole bar, which is enough for a
                // value change.
                trackBox.Invalidate();
                trackBox.Update();
            }
        }

        /// <summary>Cadena de texto contenida en el TrackBox</summary>
        public string TextMessage
        {
            // Text on TrackBox is marshalled to the UI thread, so setting TextMessage from a
            // worker thread posts the change instead of applying it immediately.
            get { return(trackBox.Text); }
            set
            {
                // Comprueba que el valor sea distinto
                if (trackBox.Text == value) { return; }

                // Establece el texto en el TrackBox
                trackBox.Text = value;

                // Obliga a repintar el contenido del TrackBox a no
                // ser que tengamos la actualización "suspendida"
                // mientras se ejecuta una operación -- hay que
                // recordar hace EndUpdate al final de la operación
                if (suspended) { return; }
                // Together with TrackBox's own repaint in SetText, this may repaint twice. Only
                // this one is skipped while suspended.
                trackBox.Invalidate();
                trackBox.Update();
            }
        }

        /// <summary>Cadena de texto contenida en "infoPanel"</summary>
        public string TextInfo
        {
            // The panel text is drawn by OnDrawItem here; the system does not draw it.
            get { return(infoPanel.Text); }
            set
            {
                // Comprueba que el valor sea distinto
                if (infoPanel.Text == value) { return; }

                // Establece el texto en el panel
                infoPanel.Text = value;
                
                // Obliga a repintar la barra de estado a no
                // ser que tengamos la actualización "suspendida"
                // mientras se ejecuta una operación -- hay que
                // recordar hace EndUpdate al final de la operación
                if (suspended) { return; }
                // The bar repaints as a whole because OnPaint draws all three panels.
                Invalidate();
                Update();
            }
        }

        /// <summary>Cadena de texto contenida en "posPanel"</summary>
        public string TextPos
        {
            // The panel is only 64 pixels wide and drawn with NoWrap, so long position strings are
            // cut off.
            get { return(posPanel.Text); }
            set
            {
                // Comprueba que el valor sea distinto
                if (posPanel.Text == value) { return; }

                // Establece el texto en el panel
                posPanel.Text = value;
                
                // Obliga a repintar la barra de estado a no
                // ser que tengamos la actualización "suspendida"
                // mientras se ejecuta una operación -- hay que
                // recordar hace EndUpdate al final de la operación
                if (suspended) { return; }
                // While suspended, the change shows only when EndUpdate repaints.
                Invalidate();
                Update();
            }
        }

        #endregion

        //------------------------------------------------------------
        
        #region Constructor
        
        /// <summary>
        /// Constructor
        /// </summary>
        public ImagingStatusBar()
        {
            // Activa los siguientes estilos del control:
            
            // *UserPaint* Para desactivar la pintura por parte de
            // la shell de Windows y como requisito para activar los dos estilo
            // siguientes
            
            // *AllPaintingInWmPaint* Para desactivar el paint del background
            
            // *DoubleBuffer* Para evitar el parpadeo durante las actualizaciones
            // del control
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer, true);
                                    
            // Por defecto, ShowPanels es "false", activamos la propiedad
            ShowPanels = true;

            // Por defecto, el SizingGrip es falso, le establecemos a valor True
            SizingGrip = true;

            // Establece la fuente del StatusBar
            this.Font = new Font(FONT_FAMILY_NAME, FONT_SIZE);
                            
            // Crea y configura los tres paneles shell de la barra de estado --
            // AÑADE LOS PANELES A LA BARRA DE ESTADO, SI NO NO FUNCIONA NADA
            this.msgPanel = new StatusBarPanel();
            // The order in AddRange is the left-to-right order, and OnPaint depends on it:
            // message, then info, then position.
            this.infoPanel = new StatusBarPanel();            
            this.posPanel = new StatusBarPanel();
            // Panels must be in the collection before the panel properties are set, so Spring can
            // take its share of the bar's width.
            this.Panels.AddRange(
                new StatusBarPanel[] { msgPanel, infoPanel, posPanel }
            );

            // Spring lets the message panel take whatever width info (192) and position (64)
            // leave.
            this.msgPanel.AutoSize = StatusBarPanelAutoSize.Spring;            
            this.msgPanel.BorderStyle = StatusBarPanelBorderStyle.None;
            // OwnerDraw sends each panel through OnDrawItem, where the TrackBox is placed and the
            // text is drawn.
            this.msgPanel.Style = StatusBarPanelStyle.OwnerDraw;
            // The message panel's own text is never shown: the TrackBox covers the panel and shows
            // TextMessage instead.
            this.msgPanel.Text = "msg";

            this.infoPanel.Alignment = HorizontalAlignment.Center;
            this.infoPanel.BorderStyle = StatusBarPanelBorderStyle.None;
            this.infoPanel.Style = StatusBarPanelStyle.OwnerDraw;
            // This fixed width is also used as the step between panels in OnPaint.
            this.infoPanel.Width = WIDTH_PANEL_INFO;
            
            this.posPanel.Alignment = HorizontalAlignment.Center;
            this.posPanel.BorderStyle = StatusBarPanelBorderStyle.None;
            this.posPanel.Style = StatusBarPanelStyle.OwnerDraw;
            this.posPanel.Width = WIDTH_PANEL_POS;

            // Crea y configura el TrackBox -- AÑADIR EL TRACKBOX A LA BARRA
            // DE ESTADO, SI NO NO FUNCIONA NADA
            this.trackBox = new TrackBox();
            // Message mode shows TextMessage left-aligned over the progress fill, not a number.
            this.trackBox.DisplayMode = TrackBoxDisplayMode.Message;
            // Read-only, so clicking the status bar never changes the progress.
            this.trackBox.Editable = false;            
            // Minimum is set before Maximum, so the Math.Min and Math.Max clamps keep the range at
            // 0..100 here.
            this.trackBox.Minimum = 0;
            this.trackBox.Maximum = 100;
            // The TrackBox is a child control placed over the message panel; its bounds are set
            // later, in OnDrawItem.
            this.trackBox.Parent = this;
            // Without a border, the TrackBox fills its rectangle edge to edge and sits inside the
            // frame drawn by OnDrawItem.
            this.trackBox.ShowBorder = false;            
        }
        
        #endregion

        //------------------------------------------------------------

        #region Métodos y funciones públicas

        /// <summary>
        /// Limpia la barra y la deja con su estado inicial/predeterminado
        /// </summary>
        public void Clear()
        {
            // Si este método se ha invocado desde un thread que no seaa el
            // principal, como puede ocurrir al cargar una imagen en un thread
            // secundario tendremos que crear un delegado para ejecutar este
            // mismo método desde el thread principal
            if (InvokeRequired)
            {
                ClearDelegate clear = new ClearDelegate(Clear);
                // The call is posted, not run, so the bar is still uncleared when Clear returns on
                // a worker thread.
                BeginInvoke(clear, null);
                return;
            }

            // Suspende gráficos mientras operamos en la barra de estado
            BeginUpdate();

            // Establece el % al 0
            Percentage = 0;

            // Borra los textos
            TextMessage = "";
            // While suspended these setters skip their own repaints. EndUpdate below repaints once
            // for all of them.
            TextInfo = "";
            TextPos = "";

            // Establece de nuevo los gráficos
            EndUpdate();
        }

        /// <summary>
        /// Detiene los gráficos mientras se está ejecutando una operación
        /// crítica
        /// </summary>
        public void BeginUpdate()
        {
            // Si este método se ha invocado desde un thread que no seaa el
            // principal, como puede ocurrir al cargar una imagen en un thread
            // secundario tendremos que crear un delegado para ejecutar este
            // mismo método desde el thread principal
            if (InvokeRequired)
            {
                // BeginUpdate and EndUpdate posted from a worker thread run in posting order on
                // the UI thread.
                BeginUpdateDelegate begin = new BeginUpdateDelegate(BeginUpdate);
                BeginInvoke(begin, null);
                return;
            }

            // There is no nesting count: one EndUpdate resumes drawing even after several
            // BeginUpdate calls.
            suspended = true;
        }

        /// <summary>
        /// Restaura los gráficos cuando se ha ejecutado "BeginUpdate"
        /// </summary>
        public void EndUpdate()
        {
            // Si este método se ha invocado desde un thread que no seaa el
            // principal, como puede ocurrir al cargar una imagen en un thread
            // secundario tendremos que crear un delegado para ejecutar este
            // mismo método desde el thread principal
            if (InvokeRequired)
            {
                EndUpdateDelegate end = new EndUpdateDelegate(EndUpdate);
                BeginInvoke(end, null);
                return;
            }

            // The flag is cleared before repainting, because OnPaint and OnDrawItem return early
            // while it is set.
            suspended = false;
                        
            // The TrackBox is repainted separately, since it is a child control with its own paint
            // handler.
            trackBox.Invalidate();
            trackBox.Update();

            Invalidate();
            Update();            
        }

        #endregion

        //------------------------------------------------------------

        #region Métodos y funciones de la clase base

        /// <summary>
        /// Este método se invoca al cambiar el tamaño del control
        /// </summary>
        /// <param name="ea">Argumentos del evento original</param>
        protected override void OnResize(EventArgs ea)
        {
            // Llamamos a la clase base
            base.OnResize(ea);

            // Comprueba si el control se encuentra insertando en un
            // formulario
            Form owner = FindForm();

            // Si el control está siendo insertado en un formulario,
            // comprueba el estado del mismo
            if (owner != null)
            {
                // Si está maximizado, desactiva le Sizing Grip
                if (owner.WindowState == FormWindowState.Maximized)
                {                    
                    // Desactiva el SizingGrip -- el evento es llamado
                    // continuamente, para evitar excesivo número de repintados
                    // comprobamos que no se esté asignando el mismo valor
                    if (SizingGrip){ SizingGrip = false; }
                }
                else
                {                    
                    // Activa el SizingGrip -- al igual que arriba, para
                    // evitar repintados innecesarios comprobamos que el valor
                    // es distinto
                    if (!SizingGrip){ SizingGrip = true; }
                }
            }
        }

        /// <summary>
        /// Este método se ejecuta cuando se realiza el repintado de la
        /// barra de estado
        /// </summary>
        /// <param name="sbdiea">Argumentos del evento original</param>
        protected override void OnDrawItem(StatusBarDrawItemEventArgs sbdiea)
        {
            // While suspended, no panel is drawn and the TrackBox is not moved.
            if (suspended || !painting) { return; }

            // Si el panel en el que se pinta es el "Message", hemos de redimensionar
            // el "trackBox" de modo conveniente antes de pintar
            if (sbdiea.Panel == msgPanel)
            {
                // Calcula el tamaño adecuado del trackBox y lo coloca antes
                // de pintar el control
                Rectangle rc = sbdiea.Bounds;
                
                // Lo colocamos de modo que no se muevan las líneas del borde
                Rectangle rc2 = new Rectangle(
                    rc.X + 1, sbdiea.Bounds.Y + 1,
                    sbdiea.Bounds.Width - 2, sbdiea.Bounds.Height - 5
                );
                
                // Informa al TrackBox de su posición y tamaño
                trackBox.Bounds = rc2;
            }

            //
            // Pinta el titulo de caja
            //

            // En realidad, de esta forma se pinta el borde y el fondo del control
            // -- el resto del contenido lo pintamos nosotros, utilizamos los
            // colores estándar de Windows
            base.OnDrawItem(sbdiea);

            // The StringFormat is created on every draw and never disposed.
            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            format.FormatFlags = StringFormatFlags.NoWrap;
            // Panel alignment maps to string alignment; any value not handled above falls to Far,
            // the right side.
            switch (sbdiea.Panel.Alignment)
            {
                case HorizontalAlignment.Center:
                    format.Alignment = StringAlignment.Center;
                    break;
                case HorizontalAlignment.Left:
                    format.Alignment = StringAlignment.Near;
                    break;
                case HorizontalAlignment.Right:
                default:
                    format.Alignment = StringAlignment.Far;
                    break;                    
            }

            //
            // Pinta el contenido del control
            //

            Rectangle rcClient = sbdiea.Bounds;
            // The frame is 1 pixel narrower, or 3 for the last panel, so its right edge stays
            // inside the bounds and clear of the sizing grip area.
            rcClient.Width =
                rcClient.Width - ((sbdiea.Panel == posPanel) ? 3 : 1);
            // The frame height is reduced by 4 pixels, close to the TrackBox height of
            // Bounds.Height - 5.
            rcClient.Height -= 4;
            // The whole bounds are cleared before the frame is drawn, covering what
            // base.OnDrawItem painted.
            sbdiea.Graphics.FillRectangle(
                SystemBrushes.Control, sbdiea.Bounds
            );
            sbdiea.Graphics.DrawRectangle(SystemPens.ControlDark, rcClient);

            // Pinta la cadena contenida en el panel
            sbdiea.Graphics.DrawString(
                sbdiea.Panel.Text, this.Font,
                SystemBrushes.ControlText, sbdiea.Bounds, format
            );
        }

        /// <summary>
        /// Este método se ejecuta cuando hay que refrescar el
        /// contenido de la barra de estado
        /// </summary>
        /// <param name="pea">Argumentos del evento Paint</param>
        protected override void OnPaint(PaintEventArgs pea)
        {
            // Si la actualización de gráficos está suspendida
            // simplemente retorna...
            if (suspended) { return; }

            // Panels start 2 pixels in from the left; each next panel starts after the previous
            // panel's full Width.
            int offsetX = 2;
            painting = true;

            // Dibuja el primer panel - Mensaje
            this.OnDrawItem(
                new StatusBarDrawItemEventArgs(
                    pea.Graphics, this.Font,
                    new Rectangle(offsetX, 2, msgPanel.Width - 2, Height - 1),
                    1, DrawItemState.Default, msgPanel
                )
            );

            // msgPanel.Width is the width Spring assigned; the TrackBox is fitted to it in
            // OnDrawItem.
            offsetX += msgPanel.Width;

            // Dibuja el segundo panel - Información
            this.OnDrawItem(
                new StatusBarDrawItemEventArgs(
                    pea.Graphics, this.Font,
                    new Rectangle(offsetX, 2, infoPanel.Width - 2, Height - 1),
                    1, DrawItemState.Default, infoPanel
                )
            );
            
            // With a 192-pixel info panel, the position panel starts at 2 + message width + 192.
            offsetX += infoPanel.Width;

            // Dibuja el tercer panel -- Posición
            this.OnDrawItem(
                new StatusBarDrawItemEventArgs(
                    pea.Graphics, this.Font,
                    new Rectangle(offsetX, 2, posPanel.Width - 2, Height - 1),
                    1, DrawItemState.Default, posPanel
                )
            );
            painting = false;

            // Dibujamos manualmente el "SizingGrip", así podemos controlar
            // el tamaño del rectángulo empleado por la imagen del sizing
            // grip
            if (SizingGrip)
            {                
                // The grip is drawn in a 16-pixel square one pixel in from the bottom-right
                // corner. OnResize turns it off while the form is maximized.
                ControlPaint.DrawSizeGrip(
                    pea.Graphics, SystemColors.Control, 
                    new Rectangle(
                        Width - SIZE_SIZING_GRIP - 1, Height - SIZE_SIZING_GRIP - 1,
                        SIZE_SIZING_GRIP, SIZE_SIZING_GRIP
                    )
                );
            }
        }

        #endregion
    }
}
