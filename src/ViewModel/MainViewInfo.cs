/*
 * Keeps the application's shared settings and state in static fields behind static properties, so
 * any view model can read or change them without passing objects around. This covers grid size,
 * selection bounds, mode and connection flags, the language number, command ids, the current page,
 * model objects for matrix, timer, color temperature and port settings, window references and
 * color meter data. Nothing here loads or saves values, and no accessor validates ranges. The only
 * rule kept is that three model setters ignore null. Values live for the life of the process and
 * start from the initializers below, for example a 2 by 2 grid with IsComLan true.
 */
using System.Runtime.CompilerServices;
using Wpf_VideoWall.Model;

namespace Wpf_VideoWall.ViewModel
{
    public static class MainViewInfo
    {
        /// <summary>
        /// The default grid is 2 rows by 2 columns. The H_Row and V_Colu setters store any int,
        /// including zero or negative values.
        /// </summary>
        private static int h_Row = 2;

        private static int v_Colu = 2;

        /// <summary>
        /// The four model objects are created when the type is first used, so their getters return
        /// an instance from the start. MatrixModel, TimerSetModel and ColorModel keep one because
        /// their setters reject null, while ComConfig can later be set to null.
        /// </summary>
        private static ComConfigModel _comConfig = new ComConfigModel();

        private static MatrixSetModel _matrixModel = new MatrixSetModel();

        private static ColorTempModel _colorModel = new ColorTempModel();

        private static TimerSetModel _timerModel = new TimerSetModel();

        /// <summary>
        /// These window references are public fields with no property wrapper. They stay null until
        /// some code assigns them, so anything that reads them early must handle null.
        /// </summary>
        public static MahApps.Metro.Controls.MetroWindow metoWindow;

        public static MainWindow mainWindow;

        private static bool _isPJorMonitor;

        /// <summary>
        /// Send_Id is a byte and holds only 0 to 255. An int assigned to it needs an explicit cast,
        /// and an unchecked cast wraps larger values; for example, 300 becomes 44.
        /// </summary>
        private static byte send_id;

        /// <summary>
        /// New_SetId is a uint, so it can hold values above int.MaxValue but not negative ones.
        /// </summary>
        private static uint new_setid;

        private static byte splice_source;

        /// <summary>
        /// IsComLan is the only flag that starts true. Every other bool field here starts false.
        /// </summary>
        private static bool _isComLan = true;

        /// <summary>
        /// SoftLanguage starts at 0. InquireViewModel.GetInquireList reads it on every call, so
        /// changing it changes which lists later calls return.
        /// </summary>
        private static int _softLanguage = 0;

        /// <summary>
        /// The four selection bounds start at 0 and are stored exactly as given. Nothing here keeps
        /// a start value at or below its end value, or keeps either within H_Row and V_Colu.
        /// </summary>
        private static int _rowStar;

        private static int _rowEnd;

        private static int _colStar;

        private static int _colEnd;

        private static int _hValue;

        private static int _vValue;

        /// <summary>
        /// Color_type is a byte, so it holds only 0 to 255.
        /// </summary>
        private static byte _colortype;

        private static bool _isSelectAll;

        private static bool _isSelect;

        private static bool _isConnect;

        private static bool _isMatrix;

        private static bool _isAdmin;

        private static string _stringData;

        private static int _boardType;

        /// <summary>
        /// Until it is set, Rs232Type holds the enum value 0, the default for any enum field.
        /// </summary>
        private static MainInfoModel.Rs232Type _rs232Type;

        private static int _currentPage;

        /// <summary>
        /// The table has four rows of three ints. T_ColorErrorxy, T_ColorErrorlv and T_ColorError
        /// each have four entries, so one index from 0 to 3 selects a table row and the matching
        /// entry in each array. All four are public mutable arrays: writing an element changes it
        /// for every reader, and assigning a new array to the field replaces it for all later
        /// reads.
        /// </summary>
        public static int[,] T_ColorTempStd = new int[4, 3]
        {
            { 2700, 2700, 250 },
            { 2800, 2900, 250 },
            { 3000, 3050, 250 },
            { 3130, 3290, 250 }
        };

        public static int[] T_ColorErrorxy = new int[]
        {
            40, 40, 40, 40
        };

        public static int[] T_ColorErrorlv = new int[]
        {
            20, 20, 20, 20
        };

        public static bool[] T_ColorError = new bool[]
        {
            false, false, false, false
        };

        /// <summary>
        /// ColorMeter is null until assigned. It is independent of IsMeterOpen: setting that flag
        /// neither creates nor clears this object.
        /// </summary>
        public static Color_Analyzer.Color_Adjust.IColorMeter ColorMeter;

        private static bool _IsMeterOpen = false;

        /// <summary>
        /// The three compare values start at 0 and are read and written through m_uCompare_lv,
        /// m_uCompare_x and m_uCompare_y without any range check.
        /// </summary>
        private static float _m_uCompare_lv = 0f;

        private static float _m_uCompare_x = 0f;

        private static float _m_uCompare_y = 0f;

        public static int H_Row
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return h_Row;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                h_Row = value;
            }
        }

        public static int V_Colu
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return v_Colu;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                v_Colu = value;
            }
        }

        public static bool PJorMonitor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isPJorMonitor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isPJorMonitor = value;
            }
        }

        public static byte Send_Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return send_id;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                send_id = value;
            }
        }

        public static uint New_SetId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new_setid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                new_setid = value;
            }
        }

        public static byte Splice_source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return splice_source;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                splice_source = value;
            }
        }

        public static bool IsComLan
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isComLan;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isComLan = value;
            }
        }

        /// <summary>
        /// SoftLanguage is exposed as an int, so any integer can be stored. GetInquireList sends
        /// any value other than those it checks to the CN lists.
        /// </summary>
        public static int SoftLanguage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _softLanguage;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _softLanguage = value;
            }
        }

        public static int rowStar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _rowStar;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _rowStar = value;
            }
        }

        public static int rowEnd
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _rowEnd;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _rowEnd = value;
            }
        }

        public static int colStar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _colStar;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _colStar = value;
            }
        }

        public static int colEnd
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _colEnd;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _colEnd = value;
            }
        }

        /// <summary>
        /// S_H_value and S_V_value store any int without clamping, and they start at 0.
        /// </summary>
        public static int S_H_value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _hValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _hValue = value;
            }
        }

        public static int S_V_value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _vValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _vValue = value;
            }
        }

        public static byte Color_type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _colortype;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _colortype = value;
            }
        }

        public static bool IsSelectAll
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isSelectAll;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isSelectAll = value;
            }
        }

        public static bool IsSelect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isSelect;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isSelect = value;
            }
        }

        /// <summary>
        /// Each flag is an independent stored bool. Setting IsConnect, IsMatrix, IsAdmin or either
        /// select flag does not change any other field.
        /// </summary>
        public static bool IsConnect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isConnect;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isConnect = value;
            }
        }

        public static bool IsMatrix
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isMatrix;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isMatrix = value;
            }
        }

        public static bool IsAdmin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isAdmin;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isAdmin = value;
            }
        }

        /// <summary>
        /// StringData is null until some code assigns it, so readers must handle null.
        /// </summary>
        public static string StringData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _stringData;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _stringData = value;
            }
        }

        public static int BoardType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _boardType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _boardType = value;
            }
        }

        public static MatrixSetModel MatrixModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _matrixModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A null assignment is ignored and the current model stays, so MatrixModel never
                // returns null. TimerSetModel and ColorModel below follow the same rule.
                if (value != null)
                {
                    _matrixModel = value;
                }
            }
        }

        public static TimerSetModel TimerSetModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _timerModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value != null)
                {
                    _timerModel = value;
                }
            }
        }

        public static ColorTempModel ColorModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _colorModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value != null)
                {
                    _colorModel = value;
                }
            }
        }

        public static ComConfigModel ComConfig
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _comConfig;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Unlike the three model setters above, this one stores null as given. After
                // ComConfig = null the getter returns null, and callers must check before using
                // it.
                _comConfig = value;
            }
        }

        public static MainInfoModel.Rs232Type Rs232Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _rs232Type;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _rs232Type = value;
            }
        }

        /// <summary>
        /// CrrutenPage starts at 0 and stores any int given. Nothing here checks it against a page
        /// count.
        /// </summary>
        public static int CrrutenPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _currentPage;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _currentPage = value;
            }
        }

        /// <summary>
        /// IsMeterOpen is only a stored flag that starts false; reading or writing it does not
        /// touch ColorMeter.
        /// </summary>
        public static bool IsMeterOpen
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _IsMeterOpen;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _IsMeterOpen = value;
            }
        }

        public static float m_uCompare_lv
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _m_uCompare_lv;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _m_uCompare_lv = value;
            }
        }

        public static float m_uCompare_x
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _m_uCompare_x;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _m_uCompare_x = value;
            }
        }

        public static float m_uCompare_y
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _m_uCompare_y;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _m_uCompare_y = value;
            }
        }
    }
}
