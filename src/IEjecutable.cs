/// <summary>
/// An action that an interaction runs: every behaviour listed in an interaction's acciones
/// implements it.
/// </summary>
public interface IEjecutable
{
    void EjecutarAccion();
}
