/*
 * Picks a post-processing profile for the current quality level. On enable, and whenever a
 * MessageSetQuality arrives, it looks up the level's name and gives the first stack with that name
 * to the sibling PostProcessingBehaviour. In the editor, validation adds a stack for each quality
 * name and sorts the stacks into quality-settings order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;

public class PostProcessingController : MonoBehaviour
{
    [Serializable]
    public class PostEffectStack
    {
        [SerializeField] private string                         _name;
        [SerializeField] private PostProcessingProfile          _profile;

        public PostEffectStack(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Assigns the profile only on an exact name match; returning true lets the caller stop at
        /// the first match.
        /// </summary>
        public bool Apply(string qualityName, PostProcessingBehaviour behaviour)
        {
            if (_name == qualityName)
            {
                behaviour.profile = _profile;
                return true;
            }

            return false;
        }
    }

    [SerializeField] private List<PostEffectStack>                   _stacks;

    private PostProcessingBehaviour _postProcessingBehaviour;

    private void Awake()
    {
        _postProcessingBehaviour = GetComponent<PostProcessingBehaviour>();
    }

    void OnEnable()
    {
        UpdateQuality(QualitySettings.GetQualityLevel());
        Messenger.AddListener<MessageSetQuality>(HandleSetQuality);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<MessageSetQuality>(HandleSetQuality);
    }

    void HandleSetQuality(MessageSetQuality message)
    {
        UpdateQuality(message.qualityLevel);
    }

    void UpdateQuality(int qualityLevel)
    {
        // The level indexes QualitySettings.names directly, so it must be in range; if no stack
        // matches, the current profile stays.
        var qualityName = QualitySettings.names[qualityLevel];

        for (int i = 0; i < _stacks.Count; i++)
        {
            if (_stacks[i].Apply(qualityName, _postProcessingBehaviour))
            {
                break;
            }
        }
    }

    private void OnValidate()
    {
        var names = QualitySettings.names;

        foreach (var name in names)
        {
            if (_stacks.Find(s => s.Name == name) == null)
            {
                _stacks.Add(new PostEffectStack(name));
            }
        }

        // Sort the stacks to follow the quality settings order.
        var mtStacks = new List<PostEffectStack>(_stacks);
        // The join drops stacks whose names are no longer quality names, and a name shared by
        // several stacks keeps all of them.
        var stacks = names.Join(mtStacks, name => name, stack => stack.Name, (name, stack) => stack);
        _stacks.Clear();
        _stacks.AddRange(stacks);
    }
}
