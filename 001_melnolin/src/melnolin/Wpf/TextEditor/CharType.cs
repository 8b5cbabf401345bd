namespace melnolin.Wpf.TextEditor
{
    /// <summary>
    /// 文字種類を表す列挙体
    /// </summary>
    public enum CharType
    {
        /// <summary>
        /// 漢字 半角を除く
        /// </summary>
        ZenKanji,
        /// <summary>
        /// ひらがな 半角を除く
        /// </summary>
        ZenHiragana,
        /// <summary>
        /// カタカナ 半角を除く
        /// </summary>
        ZenKatakana,
        /// <summary>
        /// 空白 半角を除く
        /// </summary>
        ZenSpace,
        /// <summary>
        /// 数値 半角を除く
        /// </summary>
        ZenNumeric,
        /// <summary>
        /// 英字 半角を除く
        /// </summary>
        ZenAlpha,
        /// <summary>
        /// その他記号 半角を除く
        /// </summary>
        ZenSymbol,
        /// <summary>
        /// 半角空白
        /// </summary>
        HanSpace,
        /// <summary>
        /// 半角カタカナ
        /// </summary>
        HanKatakana,
        /// <summary>
        /// 半角数値
        /// </summary>
        HanNumeric,
        /// <summary>
        /// 半角英字
        /// </summary>
        HanAlpha,
        /// <summary>
        /// 半角記号
        /// </summary>
        HanSymbol,
        /// <summary>
        /// タブ
        /// </summary>
        Tab,
        /// <summary>
        /// 選択文字 属性として持つ
        /// </summary>
        Selected,
        /// <summary>
        /// 無効文字
        /// </summary>
        Invalid,
    }
}
