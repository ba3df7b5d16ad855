// Stand-in for Google's platform script (https://apis.google.com/js/platform.js), which cannot be reached here.
// gapi.signin2.render(id, options) draws a button that asks for a name and an email and hands options.onsuccess
// a user whose getBasicProfile() has the getters the site reads; "?onload=fn" on the script's address calls fn
// once the page is read, as Google's script does.
(function () {
    var onload = /[?&]onload=(\w+)/.exec(document.currentScript.src);

    window.gapi = { signin2: { render: function (id, options) {
        var button = document.createElement('button');
        button.type = 'button';
        button.className = 'btn btn-default';
        button.textContent = 'Sign in with Google';
        button.onclick = function () {
            var name = prompt('Name'), email = name && prompt('Email');
            if (!email) return;
            var profile = {
                getId: function () { return 'stub-' + email; },
                getName: function () { return name; },
                getGivenName: function () { return name.split(' ')[0]; },
                getFamilyName: function () { return name.split(' ').slice(1).join(' '); },
                getImageUrl: function () { return ''; },
                getEmail: function () { return email; }
            };
            options.onsuccess({ getBasicProfile: function () { return profile; } });
        };
        var target = document.getElementById(id);
        target.innerHTML = '';
        target.appendChild(button);
    } } };

    if (onload) document.addEventListener('DOMContentLoaded', function () { window[onload[1]](); });
})();
