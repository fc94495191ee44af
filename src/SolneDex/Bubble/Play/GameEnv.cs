/*
 * A MonoBehaviour that exposes inspector-assigned transforms and the rotation Rigidbody2D through
 * read-only properties, so gameplay code reaches the scene's roots through one component.
 * SetupLevelPhysicsBody stops simulation and makes the body kinematic. EnableCollision reads and
 * writes the same simulated flag, so setting it to true later resumes simulation while the body
 * stays kinematic.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace SolneDex.Bubble.Play
{
    //相当于gameobject，上面挂了很多的脚本，可以直接操作，我们将调用的
    //脚本包套起来，什么时候调用都可以通过env.xxxx来调用，比较方便。
    public class GameEnv : MonoBehaviour
    {
        [SerializeField]
        Rigidbody2D _rotationlRigidBody = null;
        public Rigidbody2D m_rotationRigidBody { get { return _rotationlRigidBody; } }

        [SerializeField]
        Transform _rotationObjectTr=null;
        public Transform m_rotationObjectTr {  get{ return _rotationObjectTr; } }

        [SerializeField]
        Transform _translateObject=null;
        public Transform m_translateObjectTr { get { return _translateObject; } }

        [SerializeField]
        Transform _bubblesObjectTr=null;
        public Transform bubblesObjectTr { get { return _bubblesObjectTr; } }


        [SerializeField]
        Transform _hangRoot=null;
        public Transform m_hangRootTr { get { return _hangRoot; } }

        [SerializeField]
        Transform _effectRoot = null;
        public Transform m_effectRootTr { get { return _effectRoot; } }

        [SerializeField]
        Transform _targetObject = null;
        public Transform m_targetObjectTr { get { return _targetObject; } }


        [SerializeField]
        Transform _particleRoot = null;
        public Transform m_particleRootTr { get { return _particleRoot; } }


        [SerializeField]
        //小动物的root transform
        Transform _objectRootTr = null;
        public Transform m_objectRootTr { get { return _objectRootTr; } }

        
        public void SetupLevelPhysicsBody()
        {
            if (m_rotationRigidBody != null)
            {
                // A Rigidbody2D that is not simulated takes no part in physics, and neither do its
                // attached colliders.
                this.m_rotationRigidBody.simulated = false;
                //暂停body
                this.m_rotationRigidBody.isKinematic = true;

            }
        }

        public bool EnableCollision
        {
            get
            {
                // Requires _rotationlRigidBody to be assigned in the inspector; this property has
                // no null check, unlike SetupLevelPhysicsBody.
                return (this.m_rotationRigidBody.simulated);
            }

            set
            {
                this.m_rotationRigidBody.simulated = value;
            }
        }


    }

}
