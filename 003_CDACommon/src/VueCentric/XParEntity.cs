/*
 * Declares the XParEntity enumeration of entity kinds, from User through All.
 */
namespace CDACommon.VueCentric {
    public enum XParEntity { User, Role, Service, Location, Division, System, Package, All }
}
