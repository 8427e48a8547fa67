/*
 * Declares an empty class with no members or behaviour.
 */
using Sessionmaker;
using UnityEngine;

namespace TorradorSessionMaker {
    public class BaseViewModel {

    }
}
