// Functions the Blazor components call by name through IJSRuntime (see Constants/JsFunctionNames.cs).

// Adds a class (such as block-scroll) to the elements a selector matches, so they stop scrolling.
function lockScroll(selector, cssClass) {
    document.querySelectorAll(selector).forEach(element => element.classList.add(cssClass));
}

function unlockScroll(selector, cssClass) {
    document.querySelectorAll(selector).forEach(element => element.classList.remove(cssClass));
}

// Scrolls the scrollable element to its right end; the scroll button hides once it is there.
function scrollToTheRightOnClick(scrollableSelector, buttonSelector) {
    const scrollable = document.querySelector(scrollableSelector);
    if (scrollable) {
        scrollable.scrollTo({ left: scrollable.scrollWidth, behavior: 'smooth' });
    }
}

// Hides the scroll button while the scrollable element is scrolled to its right end.
function addScrollEndEventListener(scrollableSelector, buttonSelector) {
    const scrollable = document.querySelector(scrollableSelector);
    const button = document.querySelector(buttonSelector);
    if (!scrollable || !button) {
        return;
    }
    const update = () => {
        const atEnd = scrollable.scrollLeft + scrollable.clientWidth >= scrollable.scrollWidth - 1;
        button.classList.toggle('d-none', atEnd);
    };
    scrollable.addEventListener('scroll', update);
    update();
}

// Lets an input take digits only, at most maxLength of them.
function setInputValidation(inputId, maxLength) {
    const input = document.getElementById(inputId);
    if (!input) {
        return;
    }
    input.addEventListener('input', () => {
        const digits = input.value.replace(/\D/g, '').slice(0, maxLength);
        if (digits !== input.value) {
            input.value = digits;
            input.dispatchEvent(new Event('change', { bubbles: true }));
        }
    });
}

function scrollVerticallyToTop(selector) {
    const element = document.querySelector(selector);
    if (element) {
        element.scrollIntoView({ block: 'start', behavior: 'smooth' });
    }
}

function scrollVerticallyToBottom(selector) {
    const element = document.querySelector(selector);
    if (element) {
        element.scrollTo({ top: element.scrollHeight, behavior: 'smooth' });
    }
}

// Reports the bottom-left corner of an element, in the page's CSS pixels, to JsContextService.
function getElementCoordinates(selector, dotNetReference) {
    const element = document.querySelector(selector);
    const rect = element ? element.getBoundingClientRect() : { left: 0, bottom: 0 };
    return dotNetReference.invokeMethodAsync('RegisterResult', { x: rect.left, y: rect.bottom });
}

// The viewport's zoom: allowed while a notification's details are shown, else fixed at 1.
function setViewportZoom(allowed) {
    const viewport = document.querySelector('meta[name=viewport]');
    if (viewport) {
        viewport.setAttribute('content', allowed
            ? 'width=device-width, initial-scale=1.0, minimum-scale=1.0, maximum-scale=5.0, user-scalable=yes, viewport-fit=cover'
            : 'width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=no, viewport-fit=cover');
    }
}

function enablePinchZoomGlobally() {
    setViewportZoom(true);
}

function disablePinchZoomGlobally() {
    setViewportZoom(false);
}

function isZoomed() {
    return window.visualViewport ? window.visualViewport.scale > 1.01 : false;
}

// Scales wide content (code blocks) down to the width of its container.
function fitContent(selector) {
    document.querySelectorAll(selector).forEach(element => {
        element.style.transform = '';
        const available = element.parentElement ? element.parentElement.clientWidth : element.clientWidth;
        if (element.scrollWidth > available && available > 0) {
            const scale = available / element.scrollWidth;
            element.style.transformOrigin = 'top left';
            element.style.transform = `scale(${scale})`;
        }
    });
}

// InfiniteScroll: tells the component each time its target element scrolls into view.
window.infiniteScroll = {
    observers: {},
    observe(targetId, dotNetReference) {
        const target = document.getElementById(targetId);
        if (!target) {
            return;
        }
        const observer = new IntersectionObserver(entries => {
            if (entries.some(entry => entry.isIntersecting)) {
                dotNetReference.invokeMethodAsync('OnObservableTargetReachedAsync');
            }
        });
        observer.observe(target);
        this.observers[targetId] = observer;
    },
    unobserve(targetId) {
        const observer = this.observers[targetId];
        if (observer) {
            observer.disconnect();
            delete this.observers[targetId];
        }
    }
};
