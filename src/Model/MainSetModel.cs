/*
 * Defines MainSetModel, a settings record marked serializable that holds the grid size, two
 * feature switches, the board and protocol choice and the language. It also carries three nested
 * setting objects, for color temperature, the matrix controller and timed power on and off.
 */
using System;

namespace Wpf_VideoWall.Model
{
    [Serializable]
    public class MainSetModel
    {
        public int H_Row { get; set; } //水平行数
        public int V_Colu { get; set; } //垂直列数
        public bool IsComLan { get; set; } //是否使能局域网
        public bool IsMatrix { get; set; } //是否使能控制器
        /// <summary>
        /// This is a plain int rather than MainInfoModel.BoardType, so values outside that enum's 0
        /// to 6 are not rejected here.
        /// </summary>
        public int BoardType { get; set; } //主板类型
        public MainInfoModel.Rs232Type Rs232Type { get; set; }//通信协议类型
        /// <summary>
        /// These four reference properties have no initializer, so they are null on a new
        /// MainSetModel until they are assigned.
        /// </summary>
        public ComConfigModel ComConfig { get; set; } //串口设置
        public MatrixSetModel MatrixModel { get; set; } //控制器设置
        public ColorTempModel ColorModel { get; set; } //色温设置
        public TimerSetModel TimeModel { get; set; } //定时开关机设置
        public int Language { get; set; } //语言类型
    }

    public class ColorTempModel
    {
        public int M_MeterType { get; set; } //色坐标表类型
        public int M_ModelType { get; set; } //仪器接收类型
        public int T_Temp { get; set; } //色温值
        public int T_Lum { get; set; } //目标亮度
    }

    public class MatrixSetModel
    {
        public string MatrixType { get; set; } //矩阵类型
        public int MatrixIdType { get; set; } //矩阵ID类型
        public int MatrixChannel { get; set; } //后缀通道
        public int MatrixIdAddr { get; set; } //矩阵地址
    }


    //定时开关机设置
    public class TimerSetModel
    {
        public int index { get; set; }//序号
        public bool check { get; set; } //是否使能定时开关机
    }
}
