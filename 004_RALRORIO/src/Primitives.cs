// SkinModel.cs imports this namespace, which declares no type of its own.
namespace RALRORIO.Sphynx.Primitives
{
}
