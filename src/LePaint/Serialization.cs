namespace LePaint.Serialization
{
}
