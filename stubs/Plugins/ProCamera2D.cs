// Stand-in placeholder for the ProCamera2D plug-in namespace, which src imports but uses nothing from.
namespace Com.LuisPedroFonseca.ProCamera2D { public class ProCamera2D { } }
