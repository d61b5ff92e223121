public interface IGestalt
{
}
