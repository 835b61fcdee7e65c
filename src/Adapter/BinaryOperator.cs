namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// represents an operation on two operands
    /// </summary>
    public delegate TResult BinaryOperator<TLeft, TRight, TResult>(TLeft left, TRight right);
}
