namespace WelmeRa.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    //------------------------------------------------------------
    // Clase GroupListBox
    //------------------------------------------------------------

    /// <summary>
    /// Esta clase es un ListBox en el que cada elemento está formado
    /// a su vez por varios campos. Se admite un elemento especial
    /// llamado "título" que no contiene campos y que se usa para
    /// separar los elementos por grupos
    /// </summary>
    public sealed class GroupListBox : ListBox
    {
        //------------------------------------------------------------

        #region Constantes

        private const string FONT_NAME = "Tahoma";
        /// <summary>
        /// Size is in pixels; OnMeasureItem uses this same number as the text height, so a change
        /// here changes every row height too.
        /// </summary>
        private const int FONT_SIZE = 11;
        private const int SPACING = 2;

        #endregion

        //------------------------------------------------------------

        #region Variables miembro

        ///<summary>
        /// Anchuras de las columnas expresadas
        /// en tanto por ciento
        ///</summary>
        private int[] columnSizes;

        ///<summary>
        /// Placeholder para una fuente para los elementos
        /// normales, es decir, no títulos
        ///</summary>
        private Font defaultFont;

        ///<summary>
        /// Placeholder para una fuente para los elementos
        /// título
        ///</summary>
        private Font titleFont;

        #endregion

        //------------------------------------------------------------

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="columnSizes">
        /// Anchuras, en tanto por ciento, de las columnas de cada elemento
        /// </param>
        public GroupListBox(int[] columnSizes)
        {
            // DrawMode será OwnerDrawVariable ya que puede contener
            // elementos de diferentes alturas ("títulos")
            this.DrawMode = DrawMode.OwnerDrawVariable;

            // La selección debe permanecer desactivada ya que los
            // elementos presentan varios campos
            this.SelectionMode = SelectionMode.None;

            // Active el estilo para aplicar doble-buffering y
            // evitar el parpadeo del control
            SetStyle(ControlStyles.DoubleBuffer, true);

            // Active este estilo para lograr que no se produzcan
            // artefactos gráficos al cambiar el tamaño del control
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Guarda las anchuras de las columnas
            this.columnSizes = columnSizes;

            // Crea las fuentes a utilizar
            this.defaultFont = new Font(
                FONT_NAME, FONT_SIZE, FontStyle.Regular, GraphicsUnit.Pixel
            );
            // Titles share the same face and pixel size as normal rows and differ only in weight,
            // so both kinds of item fit the one fixed row height.
            this.titleFont = new Font(
                FONT_NAME, FONT_SIZE, FontStyle.Bold, GraphicsUnit.Pixel
            );
        }

        /// <summary>
        /// Tenemos que declarar la altura y anchura de cada
        /// elemento de la lista
        /// </summary>
        /// <param name="miea">
        /// Informe de los parámetros del elemento
        /// </param>
        protected override void OnMeasureItem(MeasureItemEventArgs miea)
        {
            // La altura es fija -- en ambos casos no hemos de olvidar sumar la
            // separación que queremos que queden entre las líneas horizontales
            miea.ItemWidth = this.ClientSize.Width;
            // Every row, title or not, is 11 + 2 * 2 = 15 pixels tall, giving SPACING pixels above
            // and below the text.
            miea.ItemHeight = FONT_SIZE + 2 * SPACING;
        }

        /// <summary>
        /// Dibuja el elemento
        /// </summary>
        /// <param name="diea">Objeto con los parámetros del elemento</param>
        protected override void OnDrawItem(DrawItemEventArgs diea)
        {
            // Comprueba que el índice del elemento sea válido
            if ((diea.Index < 0) || (diea.Index >= this.Items.Count))
            {
                // The list can ask to draw an index of -1 (for example when it is empty), so
                // out-of-range indexes are skipped instead of throwing on Items.
                return;
            }
            
            // Placeholder para el "pincel" y la fuente a utilizar
            Brush brush = null;
            Font font = null;

            // Recupera el elemento
            GroupListBoxItem item = (GroupListBoxItem)this.Items[diea.Index];

            // Si es un título, establecemos la apariencia a la del caption
            if (item.IsTitle)
            {
                // Titles are filled with the system highlight colour whatever their position in
                // the list, so they stand out from the striped rows.
                brush = SystemBrushes.Highlight;
                font = this.titleFont;
            }
            // En caso contrario, establecemos según el tipo de fila
            else
            {
                // Stripes follow the index in Items, titles included, so a title row shifts the
                // striping of the rows after it.
                brush = (diea.Index % 2 == 0) ? Brushes.WhiteSmoke : Brushes.White;
                font = this.defaultFont;
            }
            
            // Rellena el fondo del elemento
            diea.Graphics.FillRectangle(brush, diea.Bounds);

            // Si es un título, usa otro criterio para pintar el fondo
            // del texto
            if (item.IsTitle)
            {
                // Dibuja el texto del título
                diea.Graphics.DrawString(
                    item.Texts[0], font, SystemBrushes.HighlightText,
                    diea.Bounds.X + SPACING,
                    // Nota: en realidad queda mal "amontonado" arriba
                    // pero no hay nada que pueda hacerse...
                    diea.Bounds.Y + SPACING - 1
                );                
            }
            
            // Si es un elemento normal, recorre cada columna
            // y pinta el texto contenido en su interior
            else
            {
                // offsetX accumulates column percentages, so each column starts at its cumulative
                // share of the row width. With sizes {30, 70} on a 200-pixel row, column 1 starts
                // at 30 * 200 / 100 + 2 = 62.
                int offsetX = 0;
                // The loop runs over columnSizes, not Texts, so every non-title item needs at
                // least as many strings as there are columns, or Texts[i] throws.
                for (int i = 0; i < columnSizes.Length; ++i)
                {
                    diea.Graphics.DrawString(
                        item.Texts[i], font, Brushes.Black,
                        offsetX * diea.Bounds.Width / 100 + SPACING,
                        // Nota: en realidad queda mal "amontonado" arriba
                        // pero no hay nada que pueda hacerse...
                        diea.Bounds.Y + SPACING - 1
                    );
                    // Percentages are added after drawing, so column i starts at the sum of the
                    // sizes before it. Sums above 100 push text past the row's right edge.
                    offsetX += columnSizes[i];
                }
            }
        }
    }

    //------------------------------------------------------------
    // Clase GroupListBoxItem
    //------------------------------------------------------------

    /// <summary>
    /// Esta clase representa un ítem dentro de un GroupListBox.
    /// Cada ítem puede ser de dos tipos.
    /// </summary>
    public sealed class GroupListBoxItem
    {
        //------------------------------------------------------------

        #region Variables miembro

        /// <summary>Indica si el ítem es un encabezado</summary>
        private bool isTitle;

        /// <summary>Datos del ítem almacenados en un array de cadenas</summary>
        private string[] texts;

        #endregion

        //------------------------------------------------------------

        #region Propiedades de acceso

        /// <summary>Indica si el ítem es un encabezado</summary>
        public bool IsTitle { get { return(this.isTitle); } }

        /// <summary>Datos del ítem almacenados en un array de cadenas</summary>
        public string[] Texts { get { return(this.texts); } }

        #endregion

        //------------------------------------------------------------

        /// <summary>
        /// Constructor. La aplicación sólo puede emplearlo para crear
        /// ítems de tipo "título"
        /// </summary>
        /// <param name="text">Texto del título</param>
        public GroupListBoxItem(string text)
        {
            // Initializa las variables miembro
            this.isTitle = true;
            // A title always holds exactly one string; OnDrawItem reads only Texts[0] for it.
            this.texts = new string[] { text };
        }

        /// <summary>
        /// Constructor. La aplicación sólo puede emplearlo para crear
        /// ítems que no sean de tipo "título"
        /// </summary>
        /// <param name="texts">
        /// Array de cadenas con los datos del ítem
        /// </param>
        public GroupListBoxItem(params string[] texts)
        {
            // Inicializa las variables miembro
            this.isTitle = false;
            // The array is stored as given, with no length check. It must cover the column count
            // of the GroupListBox it goes into.
            this.texts = texts;
        }
    }
}
